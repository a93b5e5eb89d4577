namespace TFTPServer.InfrastructureServices
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;

    using TFTPServer.Foundation.Definitions;
    using TFTPServer.InfrastructureServices.Properties;

    ///<summary>
    /// File Manager
    ///</summary>
    [Localizable(false)]
    public class FileManager : IFileManager
    {
        ///<summary>
        /// Gets or sets the root folder.
        ///</summary>
        ///<value>The root folder.</value>
        /// <exception cref="FileManagerException">Root folder does not exist</exception>
        public string RootFolder
        {
            get
            {
                return _rootFolder;
            }

            set
            {
                // Checked before assigning, so a missing folder leaves the previous root in place.
                if (!Directory.Exists(value))
                {
                    throw new FileManagerException(TFTPErrorCode.FileAlreadyExists, Resources.FileManager_RootFolder_Root_folder_doesn_t_exist);
                }

                if (_rootFolder != value)
                {
                    _rootFolder = value;
                }
            }
        }

        ///<summary>
        /// Gets the file info.
        ///</summary>
        ///<param name="fileName">Name of the file.</param>
        ///<returns>FileInfo instance</returns>
        ///<exception cref="ArgumentException">If file name is empty</exception>
        ///<exception cref="FileNotFoundException">If file with the specified name not exist</exception>
        public FileInfo GetFileInfo(string fileName)
        {
            var fileInfo = new FileInfo(GetFullFileName(fileName));

            return fileInfo;
        }

        ///<summary>
        /// Gets or sets the upload file size limit.
        ///</summary>
        ///<value>The upload file size limit.</value>
        public int UploadFileSizeLimit { get; set; }

        ///<summary>
        /// Gets the file stream for read.
        ///</summary>
        ///<param name="fileName">Name of the file.</param>
        ///<returns>Opened file stream for specified file. This stream should be closed by
        ///caller</returns>
        /// <exception cref="FileManagerException">Access to file has been denied</exception>
        public Stream GetFileStreamForRead(string fileName)
        {
            try
            {
                string temp = fileName.Trim().ToLower();
                // The listing name is matched case-insensitively and after trimming, so " DIR.TXT"
                // is served as the generated listing rather than a real file.
                if (EnableDirTxt && temp == DirFileName)
                {
                    return ProcessDirRequest();
                }

                string fullFileName = GetFullFileName(fileName);
                // Turns a missing file into a FileNotFound error before opening, instead of
                // letting it surface as an IOException mapped to AccessViolation.
                CheckExisting(fileName, fullFileName);
                var result = File.OpenRead(fullFileName);

                return result;
            }
            catch (IOException ex)
            {
                throw new FileManagerException(TFTPErrorCode.AccessViolation, Resources.FileManager_GetFileStreamForRead_Get_file_to_read_error, ex);
            }
        }

        ///<summary>
        /// Gets the file stream for write.
        ///</summary>
        ///<param name="fileName">Name of the file.</param>
        ///<returns>Opened file stream for writing. This stream should be closed by
        ///caller</returns>
        ///<exception cref="FileManagerException">Access to file has been denied</exception>
        public Stream GetFileStreamForWrite(string fileName)
        {
            try
            {
                // Unlike the read path, the name is not trimmed here, so " dir.txt" is not
                // rejected and is written as an ordinary file.
                if (EnableDirTxt && fileName.ToLower() == DirFileName)
                {
                    throw new FileManagerException(TFTPErrorCode.FileAlreadyExists, Resources.FileManager_GetFileStreamForWrite_File_dir_txt_exists_already);
                }

                string fullFileName = GetFullFileName(fileName);
                bool fileExists = File.Exists(fullFileName);
                // Only the RenameFile mode moves the existing file aside before the new one is
                // created.
                bool overwriteWith = fileExists && ConflictResolvingWay == FileNamesConflictResolve.RenameFile;

                if (overwriteWith)
                {
                    RenameExistingFile(fullFileName);
                }

                // An existing file is refused only under SendError; OverwriteFile, the default,
                // truncates it through FileMode.Create.
                bool createFile = !fileExists
                                  || ConflictResolvingWay != FileNamesConflictResolve.SendError;

                if (createFile)
                {
                    var result = File.Open(fullFileName, FileMode.Create, FileAccess.Write);

                    return result;
                }

                throw new FileManagerException(TFTPErrorCode.FileAlreadyExists, Resources.FileManager_GetFileStreamForWrite_File_exists_already);
            }
            catch (IOException ex)
            {
                throw new FileManagerException(TFTPErrorCode.AccessViolation, Resources.FileManager_GetFileStreamForWrite_Open_file_for_write_error, ex);
            }
        }

        ///<summary>
        /// Gets or sets the conflict resolving way.
        ///</summary>
        ///<value>The conflict resolving way.</value>
        public FileNamesConflictResolve ConflictResolvingWay { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether dir.txt is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if dir.txt is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool EnableDirTxt { get; set; }

        private const string DirFileName = "dir.txt";
        private string _rootFolder = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileManager"/> class.
        /// </summary>
        public FileManager()
        {
            // The default mode; the checks in GetFileStreamForWrite treat it the same as any mode
            // other than RenameFile and SendError.
            ConflictResolvingWay = FileNamesConflictResolve.OverwriteFile;
        }

        /// <summary>
        /// Checks the existing.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fullFileName">Full name of the file.</param>
        private void CheckExisting(string fileName, string fullFileName)
        {
            if (!File.Exists(fullFileName))
            {
                string exceptionMessage = string.Format(Resources.FileManager_CheckExisting_File___0___does_not_exists, fileName);
                throw new FileManagerException(TFTPErrorCode.FileNotFound, exceptionMessage);
            }
        }

        /// <summary>
        /// Gets the full name of the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Full file name</returns>
        private string GetFullFileName(string fileName)
        {
            var result = Path.Combine(_rootFolder, fileName);

            // With an empty root no confinement check is made and the name is combined as given.
            if (!string.IsNullOrEmpty(_rootFolder))
            {
                // A trailing separator is forced so a sibling such as C:\root2 does not pass the
                // prefix test for C:\root; ".." segments are resolved by GetFullPath before
                // comparing.
                string root = Path.GetFullPath(_rootFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(result).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    throw new FileManagerException(TFTPErrorCode.AccessViolation, "Access outside of the root folder is denied");
                }
            }

            return result;
        }

        private Stream ProcessDirRequest()
        {
            try
            {
                var builder = new StringBuilder();
                // Lists only files directly in the root, not subfolders.
                string[] files = Directory.GetFiles(RootFolder);

                foreach (string fileName in files)
                {
                    var fileInfo = new FileInfo(fileName);
                    builder.Append(fileInfo.Name);
                    builder.Append(" ");
                    // The "#,#" format groups thousands using the current culture, and a
                    // zero-length file prints as an empty string rather than "0".
                    builder.Append(fileInfo.Length.ToString("#,#"));
                    builder.Append(Resources.FileManager_ProcessDirRequest__bytes);
                    builder.Append("\r\n");
                }

                byte[] buffer = Encoding.UTF8.GetBytes(builder.ToString());
                // A read-only stream over the built text, so the caller's close releases no file
                // handle.
                var result = new MemoryStream(buffer, false);

                return result;
            }
            catch (DirectoryNotFoundException)
            {
                throw new FileManagerException(TFTPErrorCode.FileNotFound, Resources.FileManager_ProcessDirRequest_Error_in_directory_access);
            }
            catch (IOException)
            {
                // Any other I/O failure while listing is reported to the client as DiskFull.
                throw new FileManagerException(TFTPErrorCode.DiskFull, Resources.FileManager_ProcessDirRequest_Error_in_directory_access);
            }
        }

        /// <summary>
        /// Renames the existing file adding (x) to file name when x - int value of numer of tries.
        /// </summary>
        /// <param name="fullFileName">Name of the full file.</param>
        private void RenameExistingFile(string fullFileName)
        {
            try
            {
                var file = new FileInfo(fullFileName);

                string extension = file.Extension;
                // The extension is cut off so the counter lands before it: C:\a\log.txt becomes
                // C:\a\log(0).txt, then log(1).txt if that exists.
                string newName = string.IsNullOrEmpty(extension)
                                     ? file.FullName
                                     : file.FullName.Remove(file.FullName.Length - extension.Length);
                bool exists = true;
                var temp = string.Empty;
                int counter = 0;

                while (exists)
                {
                    temp = string.Format("{0}({1}){2}", newName, counter, extension);
                    exists = File.Exists(temp);
                    counter++;
                }

                // Between the existence check and the move another writer can take the same name;
                // the move then fails and is reported as AccessViolation.
                File.Move(fullFileName, temp);
            }
            catch (Exception ex)
            {
                throw new FileManagerException(TFTPErrorCode.AccessViolation, "Can not rename old file", ex);
            }
        }
    }
}
