using System;
using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.System
{
    #region PathHelper

    /// <summary>
    /// Builds and folds paths; '/' and '\' both separate, '/' joins.
    /// </summary>
    public class PathHelper
    {
        private static readonly char[] Separators = { '/', '\\' };
        private const char Separator = '/';


        /// <summary>
        /// Gets the directory part of a path (empty when the path has none).
        /// </summary>
        public string GetDirectoryName( string path )
        {
            int index = path.LastIndexOfAny( Separators );
            return index < 0 ? string.Empty : path.Substring( 0, index );
        }


        /// <summary>
        /// Joins two paths; a rooted second path stands alone.
        /// </summary>
        public string Combine( string path1, string path2 )
        {
            if ( string.IsNullOrEmpty( path1 ) || path2.IndexOfAny( Separators ) == 0 )
                return path2;

            return path1.TrimEnd( Separators ) + Separator + path2;
        }


        /// <summary>
        /// Folds the '.' and '..' parts of a path.
        /// </summary>
        public string GetAbsolutePath( string path )
        {
            List<string> parts = new List<string>();

            foreach ( string part in path.Split( Separators ) )
            {
                if ( part == "." || ( part.Length == 0 && parts.Count > 0 ) )
                    continue;

                if ( part == ".." && parts.Count > 0 && parts[parts.Count - 1] != ".." && parts[parts.Count - 1].Length > 0 )
                    parts.RemoveAt( parts.Count - 1 );
                else
                    parts.Add( part );
            }

            return string.Join( Separator.ToString(), parts );
        }
    }

    #endregion
}
