/*
 * Cuts one page out of the printout lines, starting at the index passed by ref, and moves that
 * index to the next marker line. A page starts at a line beginning with "@A@" or "@P@". For "@P@"
 * pages, the last token of the page's 27th line is read as the page number, and a number above 1
 * marks the page as a continuation. Lines stays null when the index is past the end or not on a
 * marker line, and AbrechnungsSplitter takes that as the end of input.
 */
using System;
using System.Collections.Generic;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class Page
    {
        private string[] _strLines;
        private bool _bIsSubsequent;

        public bool HasLines 
        { 
            get { return _strLines != null; } 
        }

        public bool IsSubsequent
        {
            get { return _bIsSubsequent; }
        }

        public string[] Lines
        {
            get { return _strLines; }
        }
        
        public Page(string[] strLines, ref int iStartLine)
        {
            try
            {
                List<string> lstHelp = new List<string>();
                _bIsSubsequent = false;

                if (iStartLine < strLines.Length && (strLines[iStartLine].StartsWith("@A@") || strLines[iStartLine].StartsWith("@P@")))
                {
                    lstHelp.Add(strLines[iStartLine]);
                    if (strLines[iStartLine].StartsWith("@P@") && strLines.Length > iStartLine + 26)
                    {
                        // The page number is the last space-separated token of that line. If it
                        // does not parse, the page counts as a first page.
                        string[] pageInfo = strLines[iStartLine + 26].Trim().Split(' ');
                        if (int.TryParse(pageInfo[pageInfo.Length - 1], out int pagenumber))
                        { _bIsSubsequent = pagenumber > 1; }
                    }

                    // A marker on the last line ends the input: the index moves past it.
                    if (iStartLine == strLines.Length - 1) { iStartLine++; }
                    for (int i = iStartLine + 1; i < strLines.Length; i++)
                    {
                        if (strLines[i].StartsWith("@A@"))
                        {
                            iStartLine = i;
                            break;
                        }
                        else if (strLines[i].StartsWith("@P@"))
                        {
                            iStartLine = i;
                            // When the next page starts with "@P@", the last two collected lines
                            // are dropped from this page before stopping.
                            for (int j = 0; j < 2; j++)
                            {
                                lstHelp.RemoveAt(lstHelp.Count - 1);
                            }
                            break;
                        }
                        else
                        {
                            lstHelp.Add(strLines[i]);
                            // On the last line the index stays on that line, which is no marker,
                            // so the next Page built from it gets no lines.
                            if (i == strLines.Length - 1)
                            { iStartLine = i; }
                        }
                    }

                    _strLines = lstHelp.ToArray();
                }
                else
                {
                    _strLines = null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
