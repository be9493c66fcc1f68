/*
 * File system helpers that report through Result instead of throwing.
 */
using System;
using System.IO;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public static class FileIO
    {
        public static Result EnsureDirectoryExists(string dir)
        {
            try
            {
                Directory.CreateDirectory(dir);
                return new Result(true, "");
            }
            catch (Exception ex)
            {
                return new Result(false, ex.Message);
            }
        }

        /// <summary>
        /// Removes a directory; with recursive its content too, with force read-only files as well.
        /// </summary>
        public static Result RemoveDirectory(string dir, bool recursive, bool force)
        {
            try
            {
                if (!Directory.Exists(dir))
                    return new Result(true, "");
                if (force)
                    foreach (string file in Directory.GetFiles(dir, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                        File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(dir, recursive);
                return new Result(true, "");
            }
            catch (Exception ex)
            {
                return new Result(false, ex.Message);
            }
        }
    }
}
