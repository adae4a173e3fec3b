/*
 * Drop-site page that lists the folders and files under the stored UploadDirectory and streams a
 * chosen file to the browser. Page_Load decodes which postback control fired (a folder link, a
 * file link or download button, or the up link) into three fields and hooks Default_PreRender.
 * PreRender works out the current folder from HeadingLabel's text, which carries the relative path
 * across postbacks through view state. It then builds the listing controls and, when a file was
 * picked, calls DownloadFile. IsInsideFolder and IsListed are checked both before a folder is
 * listed and before a file is served.
 */
using System;
using System.IO;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using MimeTro;

using System.Security;

namespace MimeTro.Drop
{
	public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Name of the subfolder to open, taken from the postback target. Empty means stay in the
        /// folder the heading names.
        /// </summary>
        string _FolderToOpen = "";
        /// <summary>
        /// Name of the file to send, decoded the same way from a file link or its download button.
        /// It is cleared when the path falls back to the root.
        /// </summary>
        string _FileToDownload = "";
        /// <summary>
        /// Set when the up link posted back; PreRender then drops the last folder from both the
        /// path and the heading.
        /// </summary>
        bool _GoUp = false;
        
        /// <summary>
        /// The folder and file controls are only created in PreRender, so they do not exist yet to
        /// raise their own events. The postback is therefore decoded here by hand from the
        /// __Eventtarget form field.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
 	        // Enterprise features are on only for a running trial or an Enterprise or Site
 	        // license. Without them the method returns before hooking PreRender, so no listing is
 	        // built and no file is served.
 	        if(!BrivoLix.EnterpriseFeaturesEnabled)
            {
                HeadingLabel.Text = "Kestrel Transfer Services Drop site is not enabled.";
                return;
            }
            
            // The "no" default means a missing value, or any exception while reading it, leaves
            // the drop site disabled. ToLower makes "Yes" or "YES" enable it as well.
            string enableDrop = "no";
            try
            {
                enableDrop = ZenbeTro.GetValue("EnableDropDirectory").ToLower();
            }
            catch
            {
                //Setting does not exist or can not be accessed - do nothing...
            }
            
            if(enableDrop == "yes")
            {
                // PreRender is hooked only when the site is enabled, and PreRender is the only
                // place the listing is built.
                this.PreRender+=new EventHandler(Default_PreRender);

                // Each case returns as soon as it has recorded its target. A postback from any
                // other control leaves all three fields at their defaults, which just lists the
                // current folder again.
                if (Request.Form["__Eventtarget"] != null)
                {
                    if (Request.Form["__Eventtarget"].EndsWith("$FolderNameLinkButton"))
                    {
                        // Example: a target of "Reports$FolderNameLinkButton" gives _FolderToOpen
                        // "Reports", because PreRender sets each folder control's ID to the folder
                        // name.
                        _FolderToOpen = Request.Form["__Eventtarget"].Replace("$FolderNameLinkButton", "");
                        return;
                    }

                    if (Request.Form["__Eventtarget"].EndsWith("$FileNameLinkButton") ||
                        Request.Form["__Eventtarget"].EndsWith("$DownloadImageButton")
                        )
                    {
                        // Both suffixes are removed in turn, so "a.txt$FileNameLinkButton" and
                        // "a.txt$DownloadImageButton" both give "a.txt".
                        _FileToDownload = Request.Form["__Eventtarget"].Replace("$FileNameLinkButton", "");
                        _FileToDownload = _FileToDownload.Replace("$DownloadImageButton", "");
                        return;
                    }

                    if (Request.Form["__Eventtarget"].EndsWith("$UpLinkButton"))
                    {
                        _GoUp = true;
                        return;
                    }
                }
            }
            else
            {
                HeadingLabel.Text = "Kestrel Transfer Services Drop site is not enabled.";
            }

        }

        /// <summary>
        /// Streams Path + FileName to the response in blocks of at most 4 MB, flushing after each
        /// one, then suppresses the rest of the page. Path is joined to the name as is, so it must
        /// already end with a separator, as the path PreRender builds for a download does. Nothing
        /// is written when the file lies outside Path or would not appear in the listing. Errors
        /// are logged and not rethrown.
        /// </summary>
        private void DownloadFile(string Path, string FileName)
        {
            // Only what the listing shows is served.
            if (!IsInsideFolder(Path, Path + FileName) || !IsListed(new FileInfo(Path + FileName)))
            {
                return;
            }

            // The outer handler logs failures before the file is opened, such as setting the
            // headers; the inner handler logs failures while opening or streaming.
            try
            {
                //Take 4MB as the chunk size to do the file read/write operation
                int blockBytesSize = 4194304;

                //Tell the Web Server we are going to transfer \*.*
                System.Web.HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + FileName);
                
                //Decide the file type
                string[] splittedName = FileName.Split('.');
                string contentType;

                // The extension is the text after the last dot and is compared case-sensitively,
                // so "PHOTO.JPG" falls to the default. A name with no dot uses the whole name as
                // its extension.
                switch (splittedName[splittedName.Length - 1])
                {
                    case "asf":
                        contentType = "video/x-ms-asf";
                        break;

                    case "avi":
                        contentType = "video/avi";
                        break;

                    case "doc":
                    case "docx":
                        contentType = "application/msword";
                        break;
                        
                    case "zip":
                        contentType = "application/zip";
                        break;

                    case "xls":
                    case "xlsx":
                        contentType = "application/vnd.ms-excel";
                        break;

                    case "gif":
                        contentType = "image/gif";
                        break;

                    case "jpg":
                    case "jpeg":
                        contentType = "image/jpeg";
                        break;

                    case "wav":
                        contentType = "audio/wav";
                        break;

                    case "mp3":
                        contentType = "audio/mpeg3";
                        break;

                    case "mpg":
                    case "mpeg":
                        contentType = "video/mpeg";
                        break;

                    case "rtf":
                        contentType = "application/rtf";
                        break;

                    case "htm":
                    case "html":
                        contentType = "text/html";
                        break;

                    case "txt":
                        contentType = "text/plain";
                        break;
                    
                    case "pdf":
                        contentType = "application/pdf";
                        break;
                    
                    default:
                        contentType = "application/x-unknown";
                        break;
                }

                System.Web.HttpContext.Current.Response.ContentType = contentType;

                // Counts the bytes still to send. The loop stops when it reaches zero or when a
                // read returns nothing.
                long dataToRead = 0;
                int sizeOfBlockToRead;

                //Open the file.
                FileStream myFile = null;
                try
                {
                    myFile = new FileStream(Path + FileName, FileMode.Open, FileAccess.Read);

                    dataToRead = myFile.Length;

                    if (dataToRead > 0)
                    {
                        while (dataToRead > 0)
                        {
                            // Example: a 10 MB file of 10,485,760 bytes goes out as blocks of
                            // 4,194,304, 4,194,304 and 2,097,152 bytes.
                            if (dataToRead > blockBytesSize)
                            {
                                sizeOfBlockToRead = blockBytesSize;
                            }
                            else
                            {
                                sizeOfBlockToRead = (int)dataToRead;
                            }

                            // Read the bytes.
                            byte[] fileBlock = new byte[sizeOfBlockToRead];
                            // Read may return fewer bytes than asked for, so only the bytes
                            // actually read are written and subtracted, and the next pass asks for
                            // the rest.
                            int length = myFile.Read(fileBlock, 0, sizeOfBlockToRead);
                            if (length == 0)
                            {
                                break; // the file is shorter than it was
                            }

                            // Length is the actual bytes read
                            dataToRead = dataToRead - length;

                            // write the data out to the client.
                            System.Web.HttpContext.Current.Response.OutputStream.Write(fileBlock, 0, length);
                            // Flushing after each block sends it to the client at once, so the
                            // response does not gather the whole file before sending it.
                            System.Web.HttpContext.Current.Response.Flush();
                        }
                    }

                    // The file is the whole answer: the page's own markup must not follow it. The
                    // flush sends the headers of an empty file's answer before that.
                    System.Web.HttpContext.Current.Response.Flush();
                    System.Web.HttpContext.Current.Response.SuppressContent = true;
                }
                catch (Exception ex)
                {
                    // The failure is logged through the Enterprise Library "Log Only Policy".
                    // Headers and any blocks already flushed have been sent by then.
                    Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionPolicy.HandleException(ex, "Log Only Policy");
                    return;
                }
                finally
                {
                    if (myFile != null)
                    {
                        // Runs on every path, including after a partial send or a failed read.
                        myFile.Close();
                    }
                }
            }   
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionPolicy.HandleException(ex, "Log Only Policy");
            
            }
        }

        /// <summary>
        /// Both paths are made absolute, which resolves any ".." parts, and both get a trailing
        /// separator before the prefix test. A sibling such as C:\Drop2 is therefore not taken as
        /// inside C:\Drop, while the folder itself counts as inside. Example: base C:\Drop and
        /// candidate C:\Drop\..\Other\a.txt resolve to C:\Drop\ and C:\Other\a.txt\, so the test
        /// fails. Case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string candidate)
        {
            // GetFullPath gives the platform's separator (a backslash on Windows, a slash under
            // Mono's MONO_IOMAP), so the comparison ends both paths with that one.
            string root = System.IO.Path.GetFullPath(baseFolder);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                root += System.IO.Path.DirectorySeparatorChar;
            }
            string full = System.IO.Path.GetFullPath(candidate);
            if (!full.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                full += System.IO.Path.DirectorySeparatorChar;
            }
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A file the drop site shows and serves: not our xml config file or a thumbs.db file,
        /// and one that may be read.
        /// </summary>
        private static bool IsListed(FileInfo fi)
        {
            // Both name tests ignore case. The read test asks PermissionCheck which GENERIC_READ
            // rights the current Windows identity is granted, and any result that is not above
            // zero hides the file.
            return fi.Name.ToLower() != "userfolderconfig.xml" &&
                fi.Name.ToLower() != "thumbs.db" &&
                (int)PermissionCheck.CheckFileAccess(fi.FullName, FilePermissions.GENERIC_READ) > 0;
        }

        /// <summary>
        /// Units step by 1024, but each switches to the next unit at 1000. Example: 1,536 bytes
        /// shows as "1.5 KB", while 1,024,000 bytes is exactly 1000 KB and so becomes 0.977 MB,
        /// which "#.##" prints as ".98 MB" because it writes no leading zero.
        /// </summary>
        private string FormatFileSize(Int64 FileSize)
        {
            // Zero is handled apart because the "#" format prints nothing at all for zero.
            if (FileSize == 0)
            {
                return "0 Bytes";
            }
            else
            {
                if (FileSize < 1024)
                {
                    return FileSize.ToString("#") + " Bytes";
                }
                else
                {
                    double kiloBytes = (double)FileSize/1024;
                    if (kiloBytes < 1000)
                    {
                        
                        return kiloBytes.ToString("#.##") + " KB";
                    }
                    else
                    {
                        double megaBytes = kiloBytes / 1024;
                        if (megaBytes < 1000)
                        {
                            return megaBytes.ToString("#.##") + " MB";
                        }
                        else
                        {
                            return (megaBytes / 1024).ToString("#.##") + " GB";   
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// HeadingLabel holds the current relative folder. The welcome text stands for the root;
        /// any other text is the backslash-separated path below UploadDirectory, starting with a
        /// backslash. The path for this request comes from that text and the postback fields. It
        /// falls back to the root when it leaves the upload directory or names temp, and then it is
        /// listed. A requested download is served last, after the listing controls have been added.
        /// </summary>
        private void Default_PreRender(object sender, EventArgs e)
        {
            string uploadDir = ZenbeTro.GetValue("UploadDirectory");
            string path = "";
            bool addedUpLink = false;
            // Gives the stored directory a trailing backslash so folder and file names can be
            // joined to it directly.
            if (!uploadDir.Trim().EndsWith("\\"))
            {
                uploadDir += "\\";
            }

            // At the root the heading is cleared so it can be rebuilt as a relative path, and the
            // path is the upload directory plus the folder being opened.
            if (this.HeadingLabel.Text == "Welcome to Kestrel Transfer Services Drop Directory")
            {
                this.HeadingLabel.Text = "";
                path = uploadDir + _FolderToOpen;
            }
            else
            {
                // Below the root the heading already starts with a backslash: heading "\Reports"
                // and a click on "2020" give uploadDir + "\Reports\2020".
                path = uploadDir + this.HeadingLabel.Text + "\\" + _FolderToOpen;
            }

            if (_FolderToOpen != "")
            {
                // From the root, opening "Reports" turns the empty heading into "\Reports".
                this.HeadingLabel.Text = this.HeadingLabel.Text + "\\" + _FolderToOpen;
            }

            // Example: with uploadDir "C:\Drop\" and heading "\Reports", the path
            // "C:\Drop\\Reports" is cut at its last backslash to "C:\Drop\". That equals
            // uploadDir, so the root is shown.
            if (_GoUp)
            {
                path = uploadDir + this.HeadingLabel.Text;
                path = path.Remove(path.LastIndexOf("\\"));
                this.HeadingLabel.Text = this.HeadingLabel.Text.Remove(this.HeadingLabel.Text.LastIndexOf("\\"));
            }

            // The temp folder of uploads in progress is not listed, so it is not opened either.
            if (!IsInsideFolder(uploadDir, path) || _FolderToOpen.ToLower() == "temp")
            {
                path = uploadDir;
                _FileToDownload = "";
            }

            // Only an exact string match with uploadDir counts as the root. The root restores the
            // welcome text and gets no up link.
            if (path == uploadDir)
            {
                HeadingLabel.Text = "Welcome to Kestrel Transfer Services Drop Directory";
                addedUpLink = false;                
            }
            else
            {
                addedUpLink = true;
            }

            DirectoryInfo di = new DirectoryInfo(path);

            // control to take vertical space.
            HtmlGenericControl brControl = new HtmlGenericControl("BR");
            FilesandFoldersPanel.Controls.Add(brControl);

            // The up link is added only when the listed folder is below the root.
            if (addedUpLink)
            {
                UpFolderUserControl upFolderControl;
                upFolderControl = (UpFolderUserControl)this.LoadControl("UpFolderUserControl.ascx");
                upFolderControl.ID = "UpFolderUserControl1";
                upFolderControl.Visible = true;
                FilesandFoldersPanel.Controls.Add(upFolderControl);
            }

            int nFilesAndFolders = 0;

            foreach (DirectoryInfo sDir in di.GetDirectories())
            {
                // temp is skipped by name, whatever its case.
                if (sDir.Name.ToLower() != "temp")
                {
                    DropFolderUserControl folderControl;
                    folderControl = (DropFolderUserControl)this.LoadControl("DropFolderUserControl.ascx");
                    // The control ID is the folder name. Page_Load recovers it from the event
                    // target when this folder is clicked.
                    folderControl.ID = sDir.Name;
                    folderControl.FolderName = sDir.Name;
                    folderControl.Visible = true;
                    FilesandFoldersPanel.Controls.Add(folderControl);
                    nFilesAndFolders++;
                }
            }

            foreach (FileInfo fi in di.GetFiles())
            {
                // don't display our xml config file or a thumbs.db file 
                if (IsListed(fi))
                {
                    DropFileUserControl fileControl;
                    fileControl = (DropFileUserControl)this.LoadControl("DropFileUserControl.ascx");
                    // The file name becomes the control ID, which Page_Load recovers from the
                    // event target for a download.
                    fileControl.ID = fi.Name;
                    fileControl.FileName = fi.Name;
                    fileControl.FileSize = FormatFileSize(fi.Length);
                    fileControl.Visible = true;
                    FilesandFoldersPanel.Controls.Add(fileControl);
                    nFilesAndFolders++;
                }
            }
            // Only entries actually shown are counted, so a folder holding just temp, the config
            // file or unreadable files gets the empty-folder message.
            if (nFilesAndFolders == 0)
            {
                Label noFilesLabel = new Label();
                noFilesLabel.ID = "NoFilesToDisplayLabel";
                noFilesLabel.Text = "There are no files to display in this folder.";
                
                FilesandFoldersPanel.Controls.Add(noFilesLabel);
            }

            // The download runs after the listing is built. When it streams the file, DownloadFile
            // sets SuppressContent, so the listing markup is not sent after the file.
            if (_FileToDownload != "")
            {
                DownloadFile(path, this._FileToDownload);
            }
        }
    }
}
