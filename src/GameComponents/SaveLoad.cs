/*
 * Saves objects of any XML-serializable type as tab-indented XML files in the user's isolated
 * store for the application domain, and reads them back. Every method opens the same per-user,
 * per-domain store, so a name written by Write is the one Read and FileExists look up. Store
 * errors, security errors and access-permission errors are reported through the caller's
 * errorMessage. Write and FileExists swallow these errors, while Read records the message and then
 * rethrows.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;

namespace Experiment_626.GameComponents
{
    public class SaveLoad
    {
        public static void Write<T>(T obj, string fileName, ref string errorMessage)
        {
            // Tab indentation only shapes the text layout of the saved file; Read parses the file
            // the same way either way.
            XmlWriterSettings writerSetup = new XmlWriterSettings();
            writerSetup.Indent = true;
            writerSetup.IndentChars = "\t";

            try
            {
                // The file below is opened with FileMode.Create, which replaces any existing file
                // of that name, so each Write overwrites the previous save instead of appending to
                // it.
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForDomain();
                using IsolatedStorageFileStream isfs = isf.OpenFile(fileName, FileMode.Create);
                // Exceptions other than the three caught below, such as those from a type
                // XmlSerializer cannot handle, are not caught and reach the caller with
                // errorMessage unchanged.
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                using (XmlWriter writer = XmlWriter.Create(isfs, writerSetup))
                {
                    serializer.Serialize(writer, obj);
                }

                isfs.Close();
            }
            catch (IsolatedStorageException e)
            {
                errorMessage = e.Message;
            }
            catch (System.Security.SecurityException e)
            {
                errorMessage = e.Message;
            }
            catch (System.UnauthorizedAccessException e)
            {
                errorMessage = e.Message + "\n Writting file permission must be granted";
            }
        }

        public static T Read<T>(string fileName, ref string errorMessage)
        {
            try
            {
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForDomain();
                using (IsolatedStorageFileStream isfs = isf.OpenFile(fileName, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    // Deserialization errors such as malformed XML are not among the caught types,
                    // so they propagate without setting errorMessage.
                    return (T)serializer.Deserialize(isfs);
                }
            }
            catch (IsolatedStorageException e)
            {
                errorMessage = e.Message;
                throw e;
            }
            catch (System.Security.SecurityException e)
            {
                errorMessage = e.Message;
                throw e;
            }
            catch (System.UnauthorizedAccessException e)
            {
                errorMessage = e.Message + "Writting file permission must be granted";
                throw e;
            }
        }

        public static bool FileExists(string fileName, ref string errorMessage)
        {
            try
            {
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForDomain();
                return isf.FileExists(fileName);
            }
            catch (IsolatedStorageException e)
            {
                errorMessage = e.Message;
                // A false result can mean the file is absent or that the store could not be
                // opened; only the second case sets errorMessage.
                return false;
            }
            catch (System.Security.SecurityException e)
            {
                errorMessage = e.Message;
                return false;
            }
        }
    }
}
