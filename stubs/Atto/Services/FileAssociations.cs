// Stand-in for the Atto library (Atto.Services.FileAssociations): registering a file type with the desktop.
namespace Atto.Services
{
    /// <summary>
    /// Plain stand-in: it writes no association (no registry, no desktop files) and logs that it skipped.
    /// </summary>
    public static class FileAssociations
    {
        public static void EnsureSetAssociation(string extension, string productName, string description, string exePath)
        {
            UnityEngine.Debug.Log("FileAssociations: skipped registering '" + extension + "' (" + description + ") for "
                + productName + " at '" + exePath + "' on " + System.Runtime.InteropServices.RuntimeInformation.OSDescription
                + ": the stand-in writes no file associations.");
        }
    }
}
