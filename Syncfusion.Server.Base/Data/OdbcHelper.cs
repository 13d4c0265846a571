using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Syncfusion.Server.Base.Data
{
    /// <summary>
    /// Reads the ODBC data sources of the machine and the driver information of an open ODBC
    /// connection through the ODBC driver manager (odbc32.dll; unixODBC's libodbc under Mono).
    /// </summary>
    public static class OdbcHelper
    {
        private const short SqlHandleEnvironment = 1;
        private const int SqlAttributeOdbcVersion = 200;
        private const int SqlOdbcVersion3 = 3;
        private const ushort SqlFetchNext = 1;
        private const ushort SqlFetchFirstSystem = 32;

        /// <summary>
        /// The information types of SQLGetInfo.
        /// </summary>
        public enum SQL_INFO : ushort
        {
            /// <summary>
            /// The name of the database product the driver is connected to.
            /// </summary>
            SQL_DBMS_NAME = 17
        }

        /// <summary>
        /// Gets the names of the system data sources (DSNs).
        /// </summary>
        /// <returns>The DSN names; empty when the driver manager has none.</returns>
        public static List<string> GetDsnOfSystem()
        {
            var dataSources = new List<string>();
            IntPtr environment;
            if (!IsSuccess(SQLAllocHandle(SqlHandleEnvironment, IntPtr.Zero, out environment)))
            {
                return dataSources;
            }

            try
            {
                SQLSetEnvAttr(environment, SqlAttributeOdbcVersion, new IntPtr(SqlOdbcVersion3), 0);
                var name = new StringBuilder(256);
                var description = new StringBuilder(256);
                short nameLength, descriptionLength;
                ushort direction = SqlFetchFirstSystem;
                while (IsSuccess(SQLDataSources(environment, direction, name, (short)name.Capacity, out nameLength, description, (short)description.Capacity, out descriptionLength)))
                {
                    dataSources.Add(name.ToString());
                    direction = SqlFetchNext;
                }
            }
            finally
            {
                SQLFreeHandle(SqlHandleEnvironment, environment);
            }

            return dataSources;
        }

        /// <summary>
        /// Gets a piece of driver information of an open connection.
        /// </summary>
        /// <param name="connection">The open connection.</param>
        /// <param name="info">The information type.</param>
        /// <returns>The value the driver gives.</returns>
        public static string GetDsnProperties(OdbcConnection connection, SQL_INFO info)
        {
            var handle = (SafeHandle)typeof(OdbcConnection).GetField("_connectionHandle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connection);
            var value = new StringBuilder(256);
            short length;
            if (!IsSuccess(SQLGetInfo(handle, (ushort)info, value, (short)value.Capacity, out length)))
            {
                throw new InvalidOperationException("SQLGetInfo failed for " + info + ".");
            }

            return value.ToString();
        }

        private static bool IsSuccess(short result)
        {
            return result == 0 || result == 1;
        }

        [DllImport("odbc32.dll")]
        private static extern short SQLAllocHandle(short handleType, IntPtr inputHandle, out IntPtr outputHandle);

        [DllImport("odbc32.dll")]
        private static extern short SQLSetEnvAttr(IntPtr environment, int attribute, IntPtr value, int stringLength);

        [DllImport("odbc32.dll")]
        private static extern short SQLDataSources(IntPtr environment, ushort direction, StringBuilder serverName, short serverNameCapacity, out short serverNameLength, StringBuilder description, short descriptionCapacity, out short descriptionLength);

        [DllImport("odbc32.dll")]
        private static extern short SQLGetInfo(SafeHandle connection, ushort infoType, StringBuilder value, short valueCapacity, out short valueLength);

        [DllImport("odbc32.dll")]
        private static extern short SQLFreeHandle(short handleType, IntPtr handle);
    }
}
