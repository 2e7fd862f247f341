using System;
using System.Windows.Forms;

namespace practice3
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new handler is created on every click and disposed once its message is shown, so no
        /// click leaves a connection open.
        /// </summary>
        private void connect_Click(object sender, EventArgs e)
        {
            string connMessage;
            galdeRia.CsqlHandler connHandle;
            string initialCat, userID, password;
            string dataSource = null;

            initialCat = null;
            userID = null;
            password = null;
            connHandle = null;
            connMessage = null;
            dataSource = "DBHOST01\\SQLEXPRESS";
            initialCat = "cm"; 
            userID = "trusted";
            password = "";

            connHandle = new galdeRia.CsqlHandler(dataSource, initialCat, userID, password);

            connMessage = "";
            // The boolean result is ignored; success or failure shows only through the message
            // text.
            connHandle.openOurConn(ref connMessage);
            connectMessage.Text = connMessage;
            connHandle.Dispose();
        }
    }
}
