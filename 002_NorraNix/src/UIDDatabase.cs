/*
 * Builds one name-to-value map of UIDs by reading several PostgreSQL databases in turn through a
 * single reused Npgsql connection. Populate clears the map, then runs PopulateSub for two fixed
 * databases on the configured server and then for the project's own database. Each pass opens the
 * connection, reads the asset types, and for each type fills the shared guid and fuid lists before
 * copying their names and values into the map. Those lists are scratch state overwritten on every
 * read, so only the map outlasts a pass. Open and read failures are swallowed and become false
 * results, so a database that cannot be reached adds nothing.
 */
using System;
using System.Collections.Generic;
using Npgsql;
using System.Data;
using System.Collections.ObjectModel;

namespace NorraNix
{
    public sealed class UIDDatabase : IDisposable
    {
        /// <summary>
        /// Starts with no connection; the Connection getter creates one on first use.
        /// ShowOnlyNamedGUIDs is set true here and nowhere else in this class, so the guid and fuid
        /// queries filter on assettypes.enginename.
        /// </summary>
        public UIDDatabase()
        {
            connection = null;
            ShowOnlyNamedGUIDs = true;
        }

        public void Dispose()
        {
            if (connection != null)             // dispose on program shutdown only
            {
                connection.Dispose();
                connection = null;
            }
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so callers see each Populate as it happens
        /// and can change its contents.
        /// </summary>
        public Dictionary<string, uint> Uids { get { return uids; } }

        // populate GUID/FUIDS from the 2 default databases and a specified dbase (i.e. from a project file)
        public bool Populate(string dbServer, string dbName)
        {
            // The map is cleared before the dbName check, so a null or empty dbName leaves it
            // empty and Populate returns false without contacting any server.
            Uids.Clear();

            if (!string.IsNullOrEmpty(dbName))
            {
                // Order matters: later databases overwrite earlier entries of the same name, so a
                // name found in both EngineXT and the project database ends up with the project's
                // value.
                PopulateSub(Properties.Settings.Default.uidDbServer, "EngineXT");
                PopulateSub(Properties.Settings.Default.uidDbServer, "tellaro_MiddlewareXT");
                PopulateSub(dbServer, dbName);
            }
            return (Uids.Count != 0);
        }

        private void PopulateSub(string dbServer, string dbName)
        {
            // Port and credentials come from settings and are shared by all three databases; only
            // the server and database name vary between passes.
            int port = Properties.Settings.Default.uidDbPort;
            string user = Properties.Settings.Default.uidDbUser;
            string password = Properties.Settings.Default.uidDbPassword;

            // If the connection cannot be opened, this database is skipped and adds nothing; Close
            // runs only after a successful open.
            if (Open(dbServer, port, user, password, dbName))
            {
                if (ReadAssetTypes())
                {
                    foreach (AssetType assetType in AssetTypes)
                    {
                        if (ReadGUIDs(assetType.Name))
                        {
                            foreach (UID guid in GUIDs)
                            {
                                // Indexer assignment rather than Add, so a duplicate name replaces
                                // the earlier value instead of throwing; only Name and Value reach
                                // the map, while TypeValue and Filename are dropped.
                                Uids[guid.Name] = guid.Value;
                            }
                        }
                        // Runs even when ReadGUIDs failed, because each read reports its own
                        // result.
                        if (ReadFUIDs(assetType.Name))
                        {
                            foreach (UID fuid in FUIDs)
                            {
                                Uids[fuid.Name] = fuid.Value;
                            }
                        }
                    }
                }
                Close();
            }
        }

        /// <summary>
        /// Created lazily and reused across every Open/Close cycle, with only its connection string
        /// changing between databases.
        /// </summary>
        private NpgsqlConnection Connection { get { if (connection == null) { connection = new NpgsqlConnection(); } return connection; } }
        private ObservableCollection<AssetType> AssetTypes { get { return assetTypes; } }
        private ObservableCollection<UID> GUIDs { get { return guids; } }
        private ObservableCollection<UID> FUIDs { get { return fuids; } }

        private bool ShowOnlyNamedGUIDs { get; set; }
        private DatabaseLocation Location { get; set; }

        /// <summary>
        /// Closing only when the connection is not already closed lets Open call this
        /// unconditionally before it replaces the connection string.
        /// </summary>
        private void Close()
        {
            // close current connection (if any)
            if (Connection != null && Connection.State != ConnectionState.Closed)
            {
                Connection.Close();
            }
        }

        private bool Open(string server, int port, string user, string password, string database)
        {
            try
            {
                Close();
                // The connection string is replaced only after the Close above, because a
                // connection must be closed before its connection string changes.
                Connection.ConnectionString = string.Format(@"Server={0};Port={1};User Id={2};Password={3};Database={4};", server, port.ToString(), user, password, database);
                Connection.Open();
            }
            catch (Exception)
            {
                // Any failure, such as a bad server, credentials or database name, yields false
                // with no detail kept.
                return false;
            }
            return true;
        }

        private bool ReadAssetTypes()
        {
            bool ok = false;
            DataSet dataSet = null;
            NpgsqlDataAdapter dataAdapter = null;

            try
            {
                if (Connection.State == ConnectionState.Open)
                {
                    // Cleared before reading; if the read throws partway, the list may hold some
                    // rows but false is returned, and PopulateSub then skips the type loop.
                    assetTypes.Clear();

                    // init dataset
                    dataSet = new DataSet();

                    // read all asset types
                    string queryString = "SELECT name AS Name, value2 as Value FROM assettypes ORDER BY Name";
                    dataAdapter = new NpgsqlDataAdapter(queryString, Connection);
                    dataAdapter.Fill(dataSet);

                    // create asset type list
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        string name = Convert.ToString(dataRow["Name"]);
                        // Convert.ToUInt32 throws for a negative, out-of-range or DBNull value,
                        // and the catch turns that into false.
                        uint value = Convert.ToUInt32(dataRow["Value"]);
                        assetTypes.Add(new AssetType(name, value));
                    }
                    ok = true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (dataSet != null)
                    dataSet.Dispose();
                if (dataAdapter != null)
                    dataAdapter.Dispose();
            }
            // Also false when the connection is not open; in that case the list is left untouched.
            return ok;
        }

        private bool ReadGUIDs(string assetType)
        {
            bool ok = false;
            DataSet dataSet = null;
            NpgsqlDataAdapter dataAdapter = null;

            try
            {
                if (Connection.State == ConnectionState.Open)
                {
                    // Holds only the current asset type's rows, because the list is cleared on
                    // each call.
                    guids.Clear();

                    // init dataset
                    dataSet = new DataSet();

                    // select query
                    string condition;
                    // Chooses which assettypes column the asset type name is matched against.
                    if (ShowOnlyNamedGUIDs)
                    {
                        condition = "WHERE assettypes.enginename = @assetType ";           // resolvable guids
                    }
                    else
                    {
                        condition = "WHERE assettypes.name = @assetType ";                 // all guids
                    }
                    // The asset type name is bound as the @assetType parameter rather than spliced
                    // into the SQL, and TypeValue is built in SQL by OR-ing the type's value2 with
                    // the guid.
                    string queryString = string.Format("SELECT assets.guidname AS Name, assets.filename AS Filename, assets.guid AS Value, assettypes.value2 | assets.guid AS TypeValue FROM assets INNER JOIN assettypes ON (assets.typeid = assettypes.id) " + condition + "ORDER BY Name");
                    dataAdapter = new NpgsqlDataAdapter(queryString, Connection);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@assetType", assetType);
                    dataAdapter.Fill(dataSet);

                    // The location constants occupy the top two bits (EXUID.TypeMask): a TypeValue
                    // of 0x00012345 with Location Game becomes 0x40012345, while Engine adds
                    // nothing, and a location outside the three cases leaves 0.
                    uint locationValue = 0;
                    switch (Location)
                    {
                        case DatabaseLocation.Engine: locationValue = EXUID.Engine; break;
                        case DatabaseLocation.Middleware: locationValue = EXUID.Middleware; break;
                        case DatabaseLocation.Game: locationValue = EXUID.Game; break;
                    }

                    // create guid array
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        string name = Convert.ToString(dataRow["Name"]);
                        string filename = Convert.ToString(dataRow["Filename"]);
                        uint value = Convert.ToUInt32(dataRow["Value"]);
                        uint typeValue = Convert.ToUInt32(dataRow["TypeValue"]) | locationValue;

                        guids.Add(new GUID(assetType, name, value, typeValue, filename));
                    }
                    ok = true;
                }
            }
            catch (Exception)
            {
                // Errors are swallowed; ok stays false, so the caller skips this asset type's
                // guids.
                ;
            }
            finally
            {
                if (dataSet != null)
                    dataSet.Dispose();
                if (dataAdapter != null)
                    dataAdapter.Dispose();
            }
            return ok;
        }

        private bool ReadFUIDs(string assetType)
        {
            bool ok = false;
            DataSet dataSet = null;
            NpgsqlDataAdapter dataAdapter = null;

            try
            {
                if (Connection.State == ConnectionState.Open)
                {
                    fuids.Clear();

                    // init dataset
                    dataSet = new DataSet();

                    // select query
                    string condition;
                    if (ShowOnlyNamedGUIDs)
                    {
                        condition = "WHERE assettypes.enginename = @assetType ";           // resolvable guids
                    }
                    else
                    {
                        condition = "WHERE assettypes.name = @assetType ";                 // all guids
                    }
                    string queryString = string.Format("SELECT uids.name AS Name, uids.value AS Value, assettypes.value2 | uids.value AS TypeValue FROM uids INNER JOIN assettypes on (uids.asset_type_id = assettypes.id) " + condition + "ORDER BY Name");
                    dataAdapter = new NpgsqlDataAdapter(queryString, Connection);
                    dataAdapter.SelectCommand.Parameters.AddWithValue("@assetType", assetType);
                    dataAdapter.Fill(dataSet);

                    // create fuid array
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        string name = Convert.ToString(dataRow["Name"]);
                        uint value = Convert.ToUInt32(dataRow["Value"]);
                        // Sets bit 19 (EXUID.NonGuidMask) to mark these as non-guid values, so
                        // 0x00001234 becomes 0x00081234.
                        uint typeValue = Convert.ToUInt32(dataRow["TypeValue"]) | EXUID.NonGuidMask;

                        fuids.Add(new FUID(assetType, name, value, typeValue));
                    }
                    ok = true;
                }
            }
            catch (Exception)
            {
                ;
            }
            finally
            {
                if (dataSet != null)
                    dataSet.Dispose();
                if (dataAdapter != null)
                    dataAdapter.Dispose();
            }
            return ok;
        }

        NpgsqlConnection connection = null;
        // all GUIDs in master database. GUIDname is the key, Hash is the value
        private Dictionary<string, uint> uids = new Dictionary<string, uint>();
        /// <summary>
        /// Scratch lists that are refilled for each database and each asset type; they are read
        /// only inside PopulateSub.
        /// </summary>
        private ObservableCollection<AssetType> assetTypes = new ObservableCollection<AssetType>();
        private ObservableCollection<UID> guids = new ObservableCollection<UID>();
        private ObservableCollection<UID> fuids = new ObservableCollection<UID>();
    }
}
