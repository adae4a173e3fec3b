/*
 * Builds both tables and their keys in code and ties them by FolderID. Each table overrides
 * GetRowType and NewRowFromBuilder, so rows it makes, including rows loaded from XML, are typed
 * rows. The relation also adds a foreign-key constraint, so a user row needs an existing folder
 * ID.
 */
using System.Data;

namespace MimeTro
{
    /// <summary>
    /// Which folder of the upload directory each user's uploads go to, as UserFolderConfig.xml
    /// keeps it: ConfiguredFolders (FolderID, FolderName) and ConfiguredUsers (UserName, the key,
    /// and FolderID), joined by the relation from a folder to its users.
    /// </summary>
    public class UsersAndFoldersDataSet : DataSet
    {
        private ConfiguredFoldersDataTable _ConfiguredFolders;
        private ConfiguredUsersDataTable _ConfiguredUsers;

        public UsersAndFoldersDataSet()
        {
            DataSetName = "UsersAndFoldersDataSet";
            // Both tables must be in Tables before the relation is added, since the relation's
            // columns must belong to this set.
            _ConfiguredFolders = new ConfiguredFoldersDataTable();
            _ConfiguredUsers = new ConfiguredUsersDataTable();
            Tables.Add(_ConfiguredFolders);
            Tables.Add(_ConfiguredUsers);
            // By default this creates a ForeignKeyConstraint on ConfiguredUsers. While
            // EnforceConstraints holds, adding a user whose FolderID has no folder row throws.
            Relations.Add("ConfiguredFolders_ConfiguredUsers", _ConfiguredFolders.Columns["FolderID"], _ConfiguredUsers.Columns["FolderID"]);
        }

        public ConfiguredFoldersDataTable ConfiguredFolders
        {
            get { return _ConfiguredFolders; }
        }

        public ConfiguredUsersDataTable ConfiguredUsers
        {
            get { return _ConfiguredUsers; }
        }

        public class ConfiguredFoldersDataTable : DataTable
        {
            public ConfiguredFoldersDataTable() : base("ConfiguredFolders")
            {
                Columns.Add("FolderID", typeof(int));
                Columns.Add("FolderName", typeof(string));
                // FolderID becomes unique and non-null, so a duplicate ID throws
                // ConstraintException and Rows.Find can look a folder up by ID.
                PrimaryKey = new DataColumn[] { Columns["FolderID"] };
            }

            protected override System.Type GetRowType()
            {
                return typeof(ConfiguredFoldersRow);
            }

            /// <summary>
            /// The DataTable calls this for every new row; it must build the type GetRowType names.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ConfiguredFoldersRow(builder);
            }
        }

        public class ConfiguredUsersDataTable : DataTable
        {
            public ConfiguredUsersDataTable() : base("ConfiguredUsers")
            {
                Columns.Add("UserName", typeof(string));
                Columns.Add("FolderID", typeof(int));
                // Names compare under the table's CaseSensitive setting, false by default, so two
                // names differing only in case count as duplicates.
                PrimaryKey = new DataColumn[] { Columns["UserName"] };
            }

            protected override System.Type GetRowType()
            {
                return typeof(ConfiguredUsersRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ConfiguredUsersRow(builder);
            }
        }

        public class ConfiguredFoldersRow : DataRow
        {
            internal ConfiguredFoldersRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string FolderName
            {
                // Throws InvalidCastException when FolderName holds DBNull.
                get { return (string)this["FolderName"]; }
            }
        }

        /// <summary>
        /// Has no typed accessors; its columns are read by name.
        /// </summary>
        public class ConfiguredUsersRow : DataRow
        {
            internal ConfiguredUsersRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
