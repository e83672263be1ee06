/*
 * Builds a text document by placing the namespace blocks read from matching files between
 * configured header and footer text. GetDomText appends the pre-text setting, then the output of
 * GetConcatenatedNamespaceBlocks, then the post-text setting. That helper lists the files matching
 * a wildcard under a start directory and loads each one as a data file through kernel32. It reads
 * resource 103 of type 10 from each file as ASCII and appends it with a newline. Each loaded
 * module is released before the next file is read.
 */
using System;

using System.Text;
using System.Runtime.InteropServices;

using System.IO;
using System.Collections.Generic;

using EBasicExtensionUtilities.Properties;

namespace EBasicExtensionUtilities
{
    public static class NamespaceHelper
    {
        /// <summary>
        /// Flag for LoadLibraryEx that maps the file only to read its resources, without running
        /// its code.
        /// </summary>
        private const Int32 LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
        /// <summary>
        /// Integer resource ID looked up in every matching file.
        /// </summary>
        private const Int32 INT_IDR_NAMESPACE = 103;


        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(String lpFileName, IntPtr hFile, UInt32 dwFlags);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern Boolean FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr FindResource(IntPtr hModule, Int32 lpName, Int32 lpType);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern UInt32 SizeofResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr LockResource(IntPtr hResData);


        /// <summary>
        /// If no files match, the result is just the header followed by the footer. Argument
        /// exceptions from the helper reach the caller.
        /// </summary>
        public static String GetDomText(String ebnWildcard, String startDirPath, Boolean searchChildDirectories)
        {
            StringBuilder returnedContent = new StringBuilder();
            returnedContent.Append(Settings.Default.PreNamespacesDomText);
            returnedContent.Append(GetConcatenatedNamespaceBlocks(ebnWildcard, startDirPath, searchChildDirectories));
            returnedContent.Append(Settings.Default.PostNamespacesDomText);
            return returnedContent.ToString();
        }


        private static String GetConcatenatedNamespaceBlocks(String ebnWildcard, String startDirPath, Boolean searchChildDirectories)
        {
            // A null or an empty value both throw ArgumentNullException.
            if (String.IsNullOrEmpty(ebnWildcard))
            {
                throw new ArgumentNullException("ebnWildcard");
            }

            if (String.IsNullOrEmpty(startDirPath))
            {
                throw new ArgumentNullException("startDirPath");
            }

            DirectoryInfo startDirInfo = new DirectoryInfo(startDirPath);
            if (startDirInfo.Exists == false)
            {
                throw new ArgumentException("The start directory does not exist");
            }

            StringBuilder returnedContent = new StringBuilder();

            SearchOption searchOption = searchChildDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            List<FileInfo> ebnFilesInfo = new List<FileInfo>(startDirInfo.GetFiles(ebnWildcard, searchOption));
            if (ebnFilesInfo.Count == 0)
            {
                return String.Empty;
            }

            IntPtr ebnModuleHandle;
            foreach (FileInfo ebnFileInfo in ebnFilesInfo)
            {
                // Reset on each pass so that the finally block frees only a handle opened in this
                // pass.
                ebnModuleHandle = IntPtr.Zero;
                // Any exception while reading a file is swallowed, so that file adds nothing and
                // the loop continues.
                try
                {
                    String ebnModulePath = ebnFileInfo.FullName;
                    ebnModuleHandle = LoadLibraryEx(ebnModulePath, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
                    if (ebnModuleHandle == IntPtr.Zero)
                    {
                        // The finally block still runs here, sees a zero handle and does nothing.
                        continue;
                    }

                    IntPtr namespaceResourceInfo = FindResource(ebnModuleHandle, INT_IDR_NAMESPACE, 10);

                    UInt32 namespaceSize = SizeofResource(ebnModuleHandle, namespaceResourceInfo);
                    IntPtr hGlobal = LoadResource(ebnModuleHandle, namespaceResourceInfo);

                    Byte[] namespaceBytes = new Byte[namespaceSize];

                    Marshal.Copy(hGlobal, namespaceBytes, 0, (Int32)namespaceSize);


                    // Each byte becomes one character, and bytes above 127 become '?'.
                    String namespaceBlock = Encoding.ASCII.GetString(namespaceBytes);

                    // For example, blocks A and B from two files give A, newline, B, newline.
                    returnedContent.Append(String.Format("{0}{1}", namespaceBlock, Environment.NewLine));
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Freeing the handle in finally releases it even when reading the resource
                    // throws.
                    if (ebnModuleHandle != IntPtr.Zero)
                    {
                        FreeLibrary(ebnModuleHandle);
                    }
                }
            }

            return returnedContent.ToString();
        }
    }
}
