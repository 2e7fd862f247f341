/*
 * Wraps one SQL Server connection built from four stored settings: data source, catalog, user name
 * and password. The settings come from a constructor or from setDBConnectValues. openOurConn
 * builds a connection string from them and opens it, and closeLytecConn or Dispose closes it
 * again. The openConn flag is the state every method checks, so a second open call returns true
 * without reconnecting, and closing happens only while the flag is set.
 */
using System;
using System.Data.SqlClient;

namespace galdeRia
{
    public class CsqlHandler : IDisposable
    {
        #region "member Variables"
        private string dataSource;
        private string initialCat;
        private string userID;
        private string password;
        /// <summary>
        /// Set to true only after Open succeeds and cleared after Close, so it guards both
        /// reopening and closing.
        /// </summary>
        private bool   openConn;
        private SqlConnection conDatabase;
        #endregion

        #region "contructor"
        public CsqlHandler(string dataSource, string initialCat , string userID, string password)
        {
            this.dataSource = dataSource;
            this.initialCat = initialCat;
            this.userID     = userID;
            this.password   = password;
            openConn = false;
            conDatabase = null;
        }

        public CsqlHandler()
        {
            dataSource = "";
            initialCat = "";
            userID = "";
            password = "";
            openConn = false;
            conDatabase = null;

        }

        /// <summary>
        /// Closes the connection only while openConn is true, so disposing a handler that never
        /// connected does nothing.
        /// </summary>
        private void DisposeObject()
        {
            if (openConn == true)
            {
                try
                {
                    conDatabase.Close();
                    openConn = false;
                }
                catch (IndexOutOfRangeException ex)
                {
                }
                finally
                {
                }
            }
        }

        #endregion
 
        #region "methods"
        /// <summary>
        /// Overwrites the settings and drops the current connection object without closing it.
        /// Because openConn is reset, the next openOurConn builds a fresh connection; the method
        /// always returns true.
        /// </summary>
        public bool setDBConnectValues(string dataSource,string initialCat,string userID,string password)
        {
            this.dataSource = dataSource;
            this.initialCat = initialCat;
            this.userID     = userID;
            this.password   = password;
            openConn        = false;
            conDatabase     = null;
            return(true);
        }

        /// <summary>
        /// When the connection is already open, connMsg is left unchanged, since only the else
        /// branch writes it.
        /// </summary>
        public bool openOurConn(ref string connMsg) 
        {
            bool blnRetVal;
            string connectStr = null;

            blnRetVal = false;

            if (openConn == true) 
            { 
                blnRetVal = true; 
            }
            else
            {
                // Collapses each pair of backslashes into one, so a data source written as
                // HOST\\INST becomes HOST\INST.
                dataSource = dataSource.Replace("\\\\","\\");

                // The literal user name "trusted" selects Windows integrated authentication and
                // ignores the password; any other name is sent with the password as SQL login
                // values.
                if ((userID == "trusted")) 
                {
                    connectStr = "Data Source=\"" + dataSource + "\";Initial Catalog=\"" + initialCat + "\";Integrated Security=SSPI;";
                }
                else 
                {
                    connectStr = "Data Source=\"" + dataSource + "\";Initial Catalog=\"" + initialCat + "\";User ID=\"" + userID + "\"; Password=\"" + password + "\"";
                }

                try
                {
                    // If Open throws one of the caught exception types, openConn stays false and
                    // the method returns false with a message naming that kind of failure.
                    conDatabase = new SqlConnection(connectStr);
                    conDatabase.Open();
                    openConn = true;
                    connMsg = "Connection has been made!";
                    blnRetVal = true;
                }
                catch (IndexOutOfRangeException ex)
                {
                    connMsg = "Connection could not be made";
                    blnRetVal = false;
                }
                catch (InvalidOperationException ex)
                {
                    connMsg = "Connection already open or bad data server";
                    blnRetVal = false;
                }
                catch (SqlException ex)
                {
                    connMsg = "Connection level problem";
                    blnRetVal = false;
                }
                finally
                {
                }
            }
            return (blnRetVal);
        }

        /// <summary>
        /// Always returns true and never writes connMsg, whether or not a connection was open.
        /// </summary>
        public bool closeLytecConn(ref string connMsg)
        {
            if (openConn == true) 
            {
                try
                {
                    conDatabase.Close();
                    openConn = false;
                }
                catch (IndexOutOfRangeException ex)
                {
                }
                finally
                {
                }
            }
            return (true);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the explicit Dispose path closes the connection; when inDispose is false nothing is
        /// done.
        /// </summary>
        protected virtual void Dispose(bool inDispose)
        {
            if (inDispose)
                DisposeObject();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
