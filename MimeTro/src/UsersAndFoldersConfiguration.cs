using System;
using System.Configuration;

namespace MimeTro
{
    public class UsersAndFoldersConfiguration
    {
        public static UsersAndFoldersDataSet GetFolders()
        {
            // Get Users and folders .xml
            UsersAndFoldersDataSet folders = new UsersAndFoldersDataSet();

            string uploadLocation = ZenbeTro.GetValue("UploadDirectory");

            if (!uploadLocation.EndsWith("\\"))
            {
                uploadLocation = uploadLocation + "\\";
            }

            try
            {
                folders.ReadXml(uploadLocation + "UserFolderConfig.xml");
            }
            catch
            {
                return folders;
            }

            return folders;
        }

        public static void SaveConfig(UsersAndFoldersDataSet ds)
        {
            string uploadLocation = ZenbeTro.GetValue("UploadDirectory");

            if (!uploadLocation.EndsWith("\\"))
            {
                uploadLocation = uploadLocation + "\\";
            }

            ds.WriteXml(uploadLocation + "UserFolderConfig.xml");
        }

        public static string GetFolderForUser(string UserName, bool ReturnDefaultFolder)
        {
            UsersAndFoldersDataSet folders = GetFolders();
            UsersAndFoldersDataSet.ConfiguredUsersRow user = (UsersAndFoldersDataSet.ConfiguredUsersRow)folders.ConfiguredUsers.Rows.Find(UserName);

            // if we are supposed to send the user to their default folder (if
            // configured) then set this up here but... if we don't find 
            // one just send them back to the upload default location.

           
            string defaultFolder = "";
            if (!ReturnDefaultFolder)
            {
                defaultFolder = UserName;
            }

            // Return upload directory as default if we can't find user
            if (user == null)
            {
                return defaultFolder;
            }        
            

            // Find folder this user can see.
            UsersAndFoldersDataSet.ConfiguredFoldersRow folder = (UsersAndFoldersDataSet.ConfiguredFoldersRow)user.GetParentRow(folders.Relations[0]);
            if (folder == null)
            {
                return defaultFolder;
            }
            else 
            {
                // If the configured folder is empty, there's no configured default
                // so send the user to it's own space
                if (folder.FolderName.Trim() == "")
                {
                    return defaultFolder;
                }
                return folder.FolderName;
            }
        }
    }
}
