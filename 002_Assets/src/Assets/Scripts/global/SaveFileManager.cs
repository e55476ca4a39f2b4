/*
 * Manages the local save database folder and its zip backups. It rotates up to three archives in
 * slots 0 to 2 and uploads the newest one to the server. It also restores a chosen slot, or a
 * downloaded archive, back into the folder. A separate temporary folder receives a friend's
 * downloaded tables. Paths are set in Start, which Awake and DeleteIndexRelatedFiles also call
 * directly when the path is still empty, so any public method can be used right after the
 * component is added. Before files are overwritten, each is copied to a ".clone" file, which
 * RecoverUserData copies back after a failed extraction.
 */
using System.IO;
using System.Collections;
using System;
using UnityEngine;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;

public class SaveFileManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake. Later instances leave it pointing at the first.
    /// </summary>
    public static SaveFileManager Instance;
    private string filePath = string.Empty;
    private string friendFilePath = string.Empty;

    /// <summary>
    /// Snapshot of the database folder taken in Start and again on each compression.
    /// RecoverUserData and ExtractZip's clean-up only look at files in this snapshot.
    /// </summary>
    private string[] filenames;
    private string[] friendFilenames;    
    private string[] indexRelatedFiles = new string[3];
    
    private string exportZipFileName = string.Empty;
    /// <summary>
    /// Slot 0 is the newest archive, and each compression pushes older ones down to slots 1 and 2.
    /// </summary>
    private string exportZipFileName0 = "/outputFiles_0.zip";
    private string exportZipFileName1 = "/outputFiles_1.zip";
    private string exportZipFileName2 = "/outputFiles_2.zip";
    private string exportFriendZipFileName = "/friendOutputFiles.zip";
    

    private readonly string FILENAME_AVATAR_TABLE = "GameTables.AvatarEntity.GameTables.esqo";
    private readonly string FILENAME_FLOOR_TABLE = "GameTables.FloorEntity.GameTables.esqo";
    private readonly string FILENAME_MISCELL_TABLE = "GameTables.MiscellEntity.GameTables.esqo";
    private readonly string FILENAME_RESIDENTIAL_TABLE = "GameTables.ResidentialFloorEntity.GameTables.esqo";
    private readonly string FILENAME_WORK_TABLE = "GameTables.WorkFloorEntity. GameTables.esqo";
    private readonly string FILENAME_INDEX_INFO = "/indexinfo.esqo";
    private readonly string FILENAME_RAWDATA = "/rawdata.esqr";
    private readonly string FILENAME_RAWDATA_INFO = "/rawdatainfo.esqo";
    private readonly string CLONE_FILE_SUFFIX = ".clone";
    private string[] friendTableFiles = new string[5];
    
    private readonly int BUFFER_SIZE = 8192;
    private readonly string SIAQODB_FILE_EXTENTION1 = ".esqo";
    private readonly string SIAQODB_FILE_EXTENTION2 = ".esqr";
    
    public bool IsFileSafe = true;

    /// <summary>
    /// Static copy of the slot-0 archive path, for use by other classes without an instance.
    /// </summary>
    public static string exportZipFileName0WithPath = string.Empty;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Called by hand so the paths exist during Awake. Unity still calls Start later, which
        // sets the same values again.
        if (string.IsNullOrEmpty(filePath))
        {
            Start();
        }
        
        exportZipFileName0WithPath = filePath + exportZipFileName0;
    }
    
    void Start()
    {
        filePath = string.Empty;
        friendFilePath = string.Empty;
        filePath = Application.persistentDataPath + "/Database";
        friendFilePath = Application.persistentDataPath + "/DatabaseTemp";
        filenames = Directory.GetFiles(filePath);

        indexRelatedFiles[0] = filePath + FILENAME_INDEX_INFO;
        indexRelatedFiles[1] = filePath + FILENAME_RAWDATA;
        indexRelatedFiles[2] = filePath + FILENAME_RAWDATA_INFO;

        friendTableFiles[0] = FILENAME_AVATAR_TABLE;
        friendTableFiles[1] = FILENAME_FLOOR_TABLE;
        friendTableFiles[2] = FILENAME_MISCELL_TABLE;
        friendTableFiles[3] = FILENAME_RESIDENTIAL_TABLE;
        friendTableFiles[4] = FILENAME_WORK_TABLE;
        
        if(!Directory.Exists(friendFilePath))
        {
            Directory.CreateDirectory(friendFilePath);
        }
    }
    
    /// <summary>
    /// Static retry counter shared by all instances. RetryGameInstance uses it to try slots 0, 1
    /// and 2 in turn.
    /// </summary>
    private static int CurrentRecoveryDataSeq  = 0;

    /// <summary>
    /// Rotates the archives by deleting slot 2 and moving 1 to 2 and 0 to 1, then writes a fresh
    /// slot 0 from the ".esqo" and ".esqr" files in the folder.
    /// </summary>
    private void CompressSavedFile(bool isJewelPurchased = false)
    {
        // The listing is taken before DeleteIndexRelatedFiles runs, so it can name index files
        // that are gone by the time the loop reaches them. The File.Exists check below skips
        // those.
        filenames = Directory.GetFiles(filePath);

        FileInfo fi = new FileInfo(filePath + exportZipFileName2);

        if (fi.Exists)
        {
            // Read-only is cleared first so that Delete can remove the file.
            if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                fi.Attributes = FileAttributes.Normal;
            }

            fi.Delete();
        }

        if (File.Exists(filePath + exportZipFileName1))
        {
            File.Move(filePath + exportZipFileName1, filePath + exportZipFileName2);
        }

        if (File.Exists(filePath + exportZipFileName0))
        {
            File.Move(filePath + exportZipFileName0, filePath + exportZipFileName1);
        }



        exportZipFileName = exportZipFileName0;

        using (ZipOutputStream outputStream = new ZipOutputStream(File.Create(filePath + exportZipFileName)))
        {
            byte[] buffer = new byte[BUFFER_SIZE];

			// Index-related files are removed before zipping, so they never enter an archive.
			DeleteIndexRelatedFiles ();

            foreach (string fileName in filenames)
            {
                if (!fileName.EndsWith(SIAQODB_FILE_EXTENTION1) && !fileName.EndsWith(SIAQODB_FILE_EXTENTION2))
                    continue;

                if (!File.Exists(fileName))
                    continue;

                // Each database file is copied aside and the copy is zipped, so the archive is
                // read from a separate file rather than from the live one.
                string clone_filename = fileName + CLONE_FILE_SUFFIX;

                ZipEntry entry = new ZipEntry(Path.GetFileName(fileName));
				entry.DateTime = DateTime.Now;
                outputStream.PutNextEntry(entry);
                
                FileInfo fi2 = new FileInfo(clone_filename);
                if (fi2.Exists)
                {
                    if ((fi2.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fi2.Attributes = FileAttributes.Normal;
                    }
                    fi2.Delete();
                }

                File.Copy(fileName, clone_filename);

                using (FileStream fs = File.OpenRead(clone_filename))
                {
                    int readCounter;
                    // Reads in 8 KB chunks until Read returns 0. The final Write of zero bytes
                    // adds nothing.
                    do
                    {
                        readCounter = fs.Read(buffer, 0, buffer.Length);
                        outputStream.Write(buffer, 0, readCounter);
                    }
                    while (readCounter > 0);   
                }

                FileInfo fi3 = new FileInfo(clone_filename);
                if (fi3.Exists)
                {
                    if ((fi3.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fi3.Attributes = FileAttributes.Normal;
                    }
                    fi3.Delete();
                }

            }

            outputStream.Finish();
            outputStream.Close();
        }

    }
    
	/// <summary>
	/// Restores the database folder from archive slot 0, 1 or 2. Any other value, or a missing
	/// archive, returns with no change. Existing files are kept as ".clone" copies during
	/// extraction. If the zip library throws, those copies are put back; otherwise they are deleted
	/// and scene 6 is loaded.
	/// </summary>
	private void ExtractZip (int CurrentRecoveryDataSeq = 0)
	{
        if (CurrentRecoveryDataSeq == 0)
		{
            if (File.Exists(filePath + exportZipFileName0))
            {
                exportZipFileName = exportZipFileName0;
            }
            else
            {
                return;
            }
		}
		else if (CurrentRecoveryDataSeq == 1)
		{
            if (File.Exists(filePath + exportZipFileName1))
            {
                exportZipFileName = exportZipFileName1;
            }
            else
            {
                return;
            }
		}
		else if (CurrentRecoveryDataSeq == 2)
		{
            if (File.Exists(filePath + exportZipFileName2))
            {
                exportZipFileName = exportZipFileName2;
            }
            else
            {
                return;
            }
		}
		else
		{
			return;
		}

        string zipFilePath = filePath + exportZipFileName;
        bool fail = false;
        	

        if (!File.Exists(zipFilePath))
        {
            return;
        }

        using (ZipInputStream instream =
               new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zipFilePath)))
        {
            try
            {
                ZipEntry entry;
                while ((entry = instream.GetNextEntry()) != null)
                {

                    if (entry.IsDirectory)
                        continue;

                    string directorName = Path.GetFileName(entry.Name);
                    string saveFilePath = filePath + "/" + entry.Name;

                    
                    // Entries with an empty file name, or whose resolved path falls outside the
                    // database folder, are not written.
                    if (directorName != String.Empty && IsInsideFolder(filePath, saveFilePath))
                    {
                        // Make a backup
                        if (File.Exists(saveFilePath))
                        {
                            File.Copy(saveFilePath, saveFilePath + CLONE_FILE_SUFFIX);
                            File.Delete(saveFilePath);
                        }

                        using (FileStream outstream = File.Create(saveFilePath))
                        {
                            int size = BUFFER_SIZE;
                            byte[] data = new byte[BUFFER_SIZE];

                            while (true)
                            {
                                size = instream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    outstream.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                    }
                }
                
            } catch(ICSharpCode.SharpZipLib.SharpZipBaseException e)
            {
                fail = true;

                // Puts back every file that already had a ".clone" copy, undoing the entries
                // extracted so far.
                RecoverUserData();
            }
        }
        
        
        if(!fail)
        {
            // Remove backup
            foreach (string fileName in filenames)
            {
                FileInfo fi = new FileInfo(fileName + CLONE_FILE_SUFFIX);
                if (fi.Exists)
                {
                    if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    fi.Delete();
                }
            }   
            
            Application.LoadLevel(6);
        }
	}
	
	/// <summary>
	/// Extracts whichever archive exportZipFileName last pointed to, with no backups. A zip-library
	/// error only sets IsFileSafe to false, leaving any files already written.
	/// </summary>
	private void TryExtractZip()
	{
        string zipFilePath = filePath + exportZipFileName;

        if (!File.Exists(zipFilePath))
        {
            return;
        }

        using (ZipInputStream instream =
               new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zipFilePath)))
        {
            try
            {
                ZipEntry entry;
                while ((entry = instream.GetNextEntry()) != null)
                {

                    if (entry.IsDirectory)
                        continue;

                    string directorName = Path.GetFileName(entry.Name);
                    string saveFilePath = filePath + "/" + entry.Name;


                    if (directorName != String.Empty && IsInsideFolder(filePath, saveFilePath))
                    {
                        using (FileStream outstream = File.Create(saveFilePath))
                        {
                            int size = BUFFER_SIZE;
                            byte[] data = new byte[BUFFER_SIZE];

                            while (true)
                            {
                                size = instream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    outstream.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }catch(ICSharpCode.SharpZipLib.SharpZipBaseException e)
            {
                IsFileSafe = false;
            }
        }


	}
		
	/// <summary>
	/// Wraps the private coroutine so callers can yield on the whole upload.
	/// </summary>
	public IEnumerator UploadSaveFile(bool isJewelPurchased = false)
	{
		yield return StartCoroutine(UploadSaveFileCoroutine(isJewelPurchased));
	}
	
	private IEnumerator UploadSaveFileCoroutine(bool isJewelPurchased = false)
	{
		
		// Compressing always leaves the new archive in slot 0, which is the file read next.
		CompressSavedFile(isJewelPurchased);
		
		// RETRIEVE BYTES FROM ZIP FILE
		WWW localFile = new WWW("file:///" + filePath + exportZipFileName);

		yield return localFile;

		if(localFile.error != null)
		{
			yield break;
		}
		
		string guid = CrazyTowerDatabaseHelper.UserGUID;

        // The cached user ID is used first, then the database. With neither, nothing is uploaded.
        if(String.IsNullOrEmpty(guid))
        {
            guid = CrazyTowerDatabaseHelper.Instance.SelectGUID();

            if(String.IsNullOrEmpty(guid))
            {
                yield break;
            }
        }
        
        // "S" marks a save made after a jewel purchase, and "N" any other save.
        string saveType = "N";
        if (isJewelPurchased)
			saveType = "S";
		
		WWWForm postForm = new WWWForm();
		postForm.AddField("ctid", guid);
		postForm.AddField("type", saveType);
		postForm.AddBinaryData("data", localFile.bytes, "outputFiles.zip");
		
		WWW request = new WWW(Constants.URLs.user_file_save_url, postForm);
		
		yield return request;

		if(request.error == null)
		{
            // The upload time is stored as the text of DateTime.ToBinary, so a reader must parse a
            // long and call DateTime.FromBinary.
            PlayerPrefs.SetString("LastUploadTime", DateTime.Now.ToBinary().ToString());
            PlayerPrefs.Save();
		}
	}
	
	public void ReplaceSavedFile(WWW response)
	{			
		DownloadSaveFile(response);
	}

    /// <summary>
    /// Writes the server's archive straight over slot 0, without rotating older slots. It then
    /// drops all tables and restores from slot 0. A response with an error changes nothing.
    /// </summary>
    private void DownloadSaveFile(WWW response)
    {
        if(response.error == null)
        {
            if (File.Exists(filePath + exportZipFileName0))
            {
                File.Delete(filePath + exportZipFileName0);
            }

            FileStream stream = new FileStream(filePath + exportZipFileName0, FileMode.Create, FileAccess.Write);
            stream.Write(response.bytes, 0, response.bytes.Length);
            stream.Close();

            CrazyTowerDatabaseHelper.Instance.DropAllTables();

            ExtractZip(0);
        }
    }

    /// <summary>
    /// Same flow as DownloadSaveFile, but into the temporary friend folder and the friend database.
    /// On success ExtractFriendZip loads scene 5.
    /// </summary>
    public void DownloadFriendSaveFile(WWW response)
    {
        if(response.error == null)
        {
            if (File.Exists(friendFilePath + exportFriendZipFileName))
            {
                File.Delete(friendFilePath + exportFriendZipFileName);
            }

            FileStream stream = new FileStream(friendFilePath + exportFriendZipFileName, FileMode.Create, FileAccess.Write);
            stream.Write(response.bytes, 0, response.bytes.Length);
            stream.Close();
            
            CrazyTowerDatabaseHelper.ResetFriendDatabase();
            
            ExtractFriendZip();
        }
    }
    
    private void ExtractFriendZip()
    {
        

        string zipFilePath = friendFilePath + exportFriendZipFileName;
        bool fail = false;
        
        
        
        
        if (!File.Exists(zipFilePath))
        {
            return;
        }
        
        using (ZipInputStream instream =
               new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zipFilePath)))
        {
            try
            {
                ZipEntry entry;
                while ((entry = instream.GetNextEntry()) != null)
                {

                    string directorName = Path.GetFileName(entry.Name);
                    string saveFilePath = friendFilePath + "/" + entry.Name;

                    
                    if (!String.IsNullOrEmpty(directorName) && IsInsideFolder(friendFilePath, saveFilePath))
                    {
                        if (File.Exists(saveFilePath))
                        {
                            File.Delete(saveFilePath);
                        }

                        // Errors while writing a single entry are swallowed, so one bad file does
                        // not stop the remaining entries.
                        try
                        {
                            using (FileStream outstream = File.Create(saveFilePath))
                            {
                                int size = BUFFER_SIZE;
                                byte[] data = new byte[BUFFER_SIZE];

                                while (true)
                                {
                                    size = instream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        outstream.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                
                                outstream.Close();
                            }
                        } catch (System.Exception e) {}
                        

                    }
                }
                instream.Close();
                
            } catch(ICSharpCode.SharpZipLib.SharpZipBaseException e)
            {
                // Only a zip-library error counts as failure. It shows the database helper's error
                // and prevents the scene load below.
                CrazyTowerDatabaseHelper.Instance.DisplayError();
                fail = true;
            }
        }
        
        
        if(!fail)
        {
            Application.LoadLevel(5);
        }
    }

    /// <summary>
    /// For each file in the last snapshot with a ".clone" copy, replaces the file with that copy
    /// and removes the copy. Files without a copy are left as they are.
    /// </summary>
    public void RecoverUserData()
    {
        foreach (string fileName in filenames)
        {
            string clone_filename = fileName + CLONE_FILE_SUFFIX;
            if (File.Exists(clone_filename))
            {
                File.Delete(fileName);
                File.Copy(clone_filename, fileName);
                File.Delete(clone_filename);
            }
        }   
    }
    
    /// <summary>
    /// Clears every file in the friend folder, leaving the folder itself.
    /// </summary>
    public void RemoveFriendData()
    {
        friendFilenames = Directory.GetFiles(friendFilePath);
        
        foreach (string fileName in friendFilenames)
        {
            if(File.Exists(fileName))
            {
                File.Delete(fileName);
            } 
        }
    }
    
    
    /// <summary>
    /// Returns 0 when the JSON text has a "status" key whose value is "version", and 1 for any
    /// other status or when there is no status key. Returns -1 if parsing throws. Example:
    /// {"status":"version"} gives 0, and {"status":"ok"} gives 1.
    /// </summary>
    public int TryToParseJson(string provText)
    {
        int returnVal = -1;
        
        try {
            JsonReader reader = new JsonReader(provText);
            string resVal = string.Empty;
            while (reader.Read())
            {
                // Keys and values both come through as reader.Value, so the token after a "status"
                // token is taken as its value.
                string vo = (reader.Value == null) ? string.Empty : reader.Value.ToString();
                
                if(vo.Equals("status"))
                {
                    reader.Read();
                    resVal = reader.Value.ToString();
                }
                
            }
            
            if(resVal.Equals("version"))
            {
                returnVal = 0;
            }
            else
            {
                returnVal = 1;
            }


        }
        catch (System.Exception e) {
            returnVal = -1;
        }

        return returnVal;
    }

	/// <summary>
	/// Can run before Awake or Start has set the paths, because it starts the component itself and
	/// rebuilds the three index paths from the current folder.
	/// </summary>
	public void DeleteIndexRelatedFiles()
	{
		if(String.IsNullOrEmpty(filePath))
		{
			Start();
		}

		indexRelatedFiles[0] = filePath + FILENAME_INDEX_INFO;
		indexRelatedFiles[1] = filePath + FILENAME_RAWDATA;
		indexRelatedFiles[2] = filePath + FILENAME_RAWDATA_INFO;

		foreach (var p in indexRelatedFiles) 
		{
			FileInfo fi = new FileInfo(p);
			if (fi.Exists)
			{
				if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					fi.Attributes = FileAttributes.Normal;
				}
				fi.Delete();
			}
		}
	}
	
	
	/// <summary>
	/// With isAutoRetry, each call restores the next slot (0, then 1, then 2). From the fourth call
	/// on, it does nothing until the static counter resets with the app. Otherwise it restores the
	/// requested slot directly. Either path drops all tables before extracting.
	/// </summary>
	public void RetryGameInstance(int targetZipFile, bool isAutoRetry = false)
	{
		if (isAutoRetry) {
			if (CurrentRecoveryDataSeq < 3)
			{
				CurrentRecoveryDataSeq++;
				CrazyTowerDatabaseHelper.Instance.DropAllTables();
				ExtractZip (CurrentRecoveryDataSeq - 1);
			}
		} else {
			CrazyTowerDatabaseHelper.Instance.DropAllTables();
			ExtractZip (targetZipFile);
		}
	}
    
	/// <summary>
	/// Deletes all three archive slots and also wipes every PlayerPrefs key, including the last
	/// upload time.
	/// </summary>
	public void RemoveBackupData()
	{
		
		FileInfo fi2 = new FileInfo(filePath + exportZipFileName2);
		if (fi2.Exists)
		{
			if ((fi2.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				fi2.Attributes = FileAttributes.Normal;
			}
			fi2.Delete();
		}
		
		FileInfo fi1 = new FileInfo(filePath + exportZipFileName1);
		if (fi1.Exists)
		{
			if ((fi1.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				fi1.Attributes = FileAttributes.Normal;
			}
			fi1.Delete();
		}
		
		FileInfo fi0 = new FileInfo(filePath + exportZipFileName0);
		if (fi0.Exists)
		{
			if ((fi0.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				fi0.Attributes = FileAttributes.Normal;
			}
			fi0.Delete();
		}
		
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

	/// <summary>
	/// Returns creation times for slots 0, 1 and 2 in that order, with DateTime.MinValue for any
	/// slot with no archive.
	/// </summary>
	public DateTime[] GetSavedFileInfo()
	{
		DateTime[] fileInfo = new DateTime[3];

		if (File.Exists(filePath + exportZipFileName0))
        {
			fileInfo[0] = File.GetCreationTime(filePath + exportZipFileName0);
        }
        else
        {
			fileInfo[0] = DateTime.MinValue;
		}

		if (File.Exists(filePath + exportZipFileName1))
        {
			fileInfo[1] = File.GetCreationTime(filePath + exportZipFileName1);
        }
        else
        {
			fileInfo[1] = DateTime.MinValue;
		}

		if (File.Exists(filePath + exportZipFileName2))
        {
			fileInfo[2] = File.GetCreationTime(filePath + exportZipFileName2);
        }
        else
        {
			fileInfo[2] = DateTime.MinValue;
		}

		return fileInfo;
	}

	/// <summary>
	/// Returns the response text, or an empty string if reading it throws.
	/// </summary>
	public string TryParseToStr(WWW request)
	{
		string parsedResult = string.Empty;

		try {
			parsedResult = request.text;

        } catch (Exception e) {
			parsedResult = string.Empty;
        }

		return parsedResult;
	}

    public IEnumerator IsFileSafeCoroutine()
    {
        yield return null;
    }

    /// <summary>
    /// Builds the folder root with exactly one trailing separator before the prefix test. Without
    /// it, a sibling such as "/DatabaseX/file" would pass as inside "/Database". Paths containing
    /// ".." are resolved first by GetFullPath.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string targetPath)
    {
        string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(targetPath);
        return full.StartsWith(root, StringComparison.Ordinal);
    }
}
