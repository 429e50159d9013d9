/*
 * Static file helpers that resolve every name through GetPath against DATA_PATH, except Move,
 * which takes full paths. Writes create missing parent folders first. Writes and deletes reset
 * attributes to Normal so read-only files do not block them. Missing files read as an empty string
 * or null and report size 0; Move and Rename replace an existing target.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace SOLVITIX
{
    public static class CFile
    {
        const   int DEFAULT_SIZE = 4096;

        static CFile ()
        {
        }

        /// <summary>
        /// Must be set before any call; a null value formats as empty, giving paths rooted at "/".
        /// </summary>
        public static string DATA_PATH      { get; set; }

        public static string    GetPath ( string _name )
        {
            // Example: DATA_PATH "/data" and "save/a.txt" give "/data/save/a.txt".
            return string.Format ( "{0}/{1}" , DATA_PATH , _name );
        }

        public static bool    IsExistFile ( string _filename )
        {
            return File.Exists ( GetPath( _filename ) );
        }

        public static  void    MakeDir ( string _dirname )
        {
            // DirectoryInfo.Create also makes any missing intermediate folders.
            DirectoryInfo tInfo    = new DirectoryInfo( GetPath ( _dirname ) );

            if ( !tInfo.Exists )
            {
                tInfo.Create ();
            }

            tInfo   = null;
        }

        public  static void    DeleteDir ( string _dirname )
        {
            string filePath             = GetPath ( _dirname );

            DirectoryInfo tDirInfo      = new DirectoryInfo( filePath );
            
            if ( tDirInfo.Exists )
            {
                // Read-only files can make the recursive delete fail, so every file under the
                // folder is reset to Normal first.
                FileInfo[] tFileInfo    = tDirInfo.GetFiles ( "*.*" , SearchOption.AllDirectories );
                foreach ( FileInfo tInfo in tFileInfo )
                {
                    tInfo.Attributes    = FileAttributes.Normal;
                }

                Directory.Delete( filePath , true );
            }

            tDirInfo    = null;
        }

        public static  void    CheckDir ( string _filename )
        {
            // Example: "save/slot/a.txt" creates "save/slot"; a name with no '/', or only a
            // leading one, needs no folder.
            int nPath       = _filename.LastIndexOf ( '/' );

            if ( nPath > 0 )
            {
                MakeDir ( _filename.Substring ( 0 , nPath ) );
            }
        }

        public static  void    Append ( string _filename , string _data )
        {
            CheckDir ( _filename );

            string file_path        = GetPath ( _filename );

            if ( File.Exists ( file_path ) )
            {
                File.SetAttributes ( file_path , FileAttributes.Normal );
            }

            // The writer opens in append mode, so existing text is kept and _data is added at the
            // end.
            StreamWriter tWriter    = new StreamWriter ( file_path , true , Encoding.GetEncoding ( "UTF-8" ) );
            tWriter.Write ( _data );
            tWriter.Close ();
        }

        public static  string Read ( string _filename )
        {
            if ( IsExistFile ( _filename ) )
            {
                // A missing file and an empty file both come back as an empty string.
                return File.ReadAllText ( GetPath ( _filename ) , Encoding.GetEncoding ( "UTF-8" ) );
            }

            return string.Empty;
        }

        public static  byte[] ReadBytes ( string _filename )
        {
            if ( IsExistFile ( _filename ) )
            {
                return File.ReadAllBytes ( GetPath ( _filename ) );
            }

            // Callers must handle null for a missing file.
            return null;
        }

        public static  void    Write ( string _filename , string _data )
        {
            CheckDir ( _filename );

            string file_path                = GetPath ( _filename );

            if ( File.Exists ( file_path ) )
            {
                File.SetAttributes ( file_path , FileAttributes.Normal );
            }

            // WriteAllText replaces the whole file.
            File.WriteAllText ( file_path , _data , Encoding.GetEncoding ( "UTF-8" ) );
        }

        public static  void    WriteBytes ( string _filename , byte[] _data )
        {
            CheckDir ( _filename );

            string file_path                = GetPath ( _filename );

            if ( File.Exists ( file_path ) )
            {
                File.SetAttributes ( file_path , FileAttributes.Normal );
            }

            File.WriteAllBytes ( file_path , _data );
        }

        public static  long GetFileSize ( string _filename )
        {
            // A result of 0 means the file is either missing or empty.
            if ( false == IsExistFile ( _filename ) ) return 0;

            FileInfo tInfo    = new FileInfo ( GetPath ( _filename ) );
            return tInfo.Length;
        }

        public static  void    DeleteFile ( string _filename )
        {
            if ( false == IsExistFile ( _filename ) ) return ;

            string path         = GetPath ( _filename );

            File.SetAttributes ( path , FileAttributes.Normal );

            File.Delete ( path );
        }

        public  static void    DeleteAllFileInDir ( string _dirname )
        {
            DirectoryInfo tDirInfo    = new DirectoryInfo( GetPath( _dirname ) );
            
            if ( tDirInfo.Exists )
            {
                FileInfo[] tFileInfo    = tDirInfo.GetFiles ( "*.*" , SearchOption.AllDirectories );
                foreach ( FileInfo tInfo in tFileInfo )
                {
                    tInfo.Attributes    = FileAttributes.Normal;
                    // Only files are removed; the folder tree stays.
                    tInfo.Delete();
                }
            }

            tDirInfo    = null;
        }

        /// <summary>
        /// Recurses depth-first, adding each file as "_path/name" so names stay relative to
        /// DATA_PATH. A folder's own files come before those in its subfolders, and a missing
        /// folder throws.
        /// </summary>
        public static  void    GetFileNames ( string _path , List<string> _list )
        {
            DirectoryInfo tDir   = new DirectoryInfo ( GetPath( _path ) );

            FileInfo[] tFile     = tDir.GetFiles ();
            for ( int i = 0 ; i < tFile.Length ; i++ )
            {
                _list.Add ( _path + "/" + tFile[ i ].Name);
            }

            DirectoryInfo[] tDInfo  = tDir.GetDirectories();
            for ( int i = 0 ; i < tDInfo.Length ; i++ )
            {
                GetFileNames ( _path + "/" + tDInfo[ i ].Name , _list );
            }
        }

        public static  void    Rename ( string _src , string _dst )
        {
            // Both names are resolved here because Move takes full paths.
            Move ( GetPath ( _src ) , GetPath ( _dst ) );
        }

        public static  void    Move ( string _from , string _to )
        {
            if ( !File.Exists ( _from ) )
            {
                return;
            }

            // Creates the destination's folder, e.g. "/data/save" for "/data/save/a.txt".
            int nPos    = _to.LastIndexOf ( '/' );
            if ( nPos > 0 )
            {
                string str  = _to.Substring ( 0 , nPos );
                DirectoryInfo info    = new DirectoryInfo( str );
                if ( !info.Exists ) info.Create ();
            }

            // File.Move fails when the target exists, so an existing target is reset to Normal and
            // deleted first.
            if ( File.Exists ( _to ) ) 
            { 
                File.SetAttributes ( _to , FileAttributes.Normal );
                File.Delete ( _to ); 
            }

            File.Move ( _from , _to );
        }

        public static string    GetMD5 ( string _name )
        {
            StringBuilder tSB   = new StringBuilder ();

            using ( FileStream tStream = File.Open ( GetPath( _name ) , FileMode.Open , FileAccess.Read ) )
            {
                using ( MD5CryptoServiceProvider tProvider = new MD5CryptoServiceProvider () )
                {
                    // The hash covers the whole stream and is written as uppercase hex, 32
                    // characters for the 16 MD5 bytes; a missing file throws from File.Open.
                    var tBytes = tProvider.ComputeHash ( tStream );
                    for ( var i = 0; i < tBytes.Length ; i++ ) 
                    {
                        tSB.Append ( tBytes[ i ].ToString ( "X2" ) );
                    }

                    tProvider.Clear ();
                }

                tStream.Close();
            }

            return tSB.ToString ();
        }
    }
}
