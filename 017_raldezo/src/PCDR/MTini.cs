/*
 * Reads one section of an ini-style text file into an MTree. GET reads the file line by line,
 * PrsLn classifies each line, PrsSLn splits a key line at its first unescaped '=', and PrsKey
 * splits the key at unescaped dots into up to four parts that become the tree path. Inside key
 * names a doubled '.' or '=' stands for one literal character (encKey, decKey, BldKey). Positions
 * passed between the helpers are 1-based, with 0 meaning not found, and the *_TEST methods call
 * the helpers with sample input and discard the results.
 */
using System;
using System.IO;
using System.Text;

namespace raldezo.PCDR
{
    public class MTini
    {

        public static void BldKey_TEST()
        {
            BldKey("DATABAZE", "DATA", "UCI", null);
            BldKey(".", "=", "x.=", null);
        }

        public static void dupC_TEST()
        {
            dupC(".", '.');
            dupC("..", '.');
            dupC("ahoj.cau.", '.');
        }

        /// <summary>
        /// Returns 1 if at least one key was stored and 0 if the file was read but the section gave
        /// none. Otherwise it returns a negative code with ERR set: -1 file missing, -2 existence
        /// check threw, -3 open failed, -4 unclosed section header, -5 no unescaped '=' on a line
        /// of the section, -6 empty part in a key name. A repeated key overwrites the earlier
        /// value.
        /// </summary>
        public static int GET(ref string ERR, string section, MTree VALUE, string file)
        {
            int PARGET = 0;
            section = section.ToUpper();
            int line_i = 0;
            int PARKEYVAL = 0;
            int leng = 0;
            string lin = null;
            bool fex = File.Exists(file);
            try
            {
                fex = File.Exists(file);
            }
            catch (Exception exe)
            {
                PARGET = -2;
                ERR = string.Concat("Selhalo nalezeni ini souboru ", file, " r:", exe.ToString());
            }
            if (fex && PARGET >= 0)
            {
                StreamReader sr = null;
                try
                {
                    // The file is decoded as Windows code page 1250, not UTF-8.
                    sr = new StreamReader(file, System.Text.Encoding.GetEncoding(1250));
                }
                catch (Exception exe)
                {
                    PARGET = -3;
                    ERR = "Selhalo otevření ini souboru " + file + " r:" + exe.ToString();
                }
                if (sr != null)
                {
                    using (sr)
                    {
                        // SM is the section currently being read; while it is null, before the
                        // first header, key lines are skipped.
                        string SM = null;
                        while ((lin = sr.ReadLine()) != null)
                        {
                            line_i++;
                            string KEYVAL = null;
                            string SEC = null;
                            // This check runs before the section filter, so an unclosed header
                            // anywhere in the file aborts the read.
                            PARKEYVAL = PrsLn(lin, out SEC, out KEYVAL);
                            if (PARKEYVAL < 0)
                            {
                                PARGET = -4;
                                if (PARKEYVAL != -1)
                                {
                                    ERR = "Chybný formát ini na řádku " + line_i.ToString() + " - " + lin;
                                }
                                else
                                {
                                    ERR = "Neukončení sekce na řádku " + line_i.ToString() + " - " + lin;
                                }
                                return PARGET;
                            }
                            if (PARKEYVAL == 2)
                            {
                                SM = SEC;
                            }
                            // Both sides are upper-cased, so a header [Test] matches section
                            // "test"; only key lines (code 3) inside it are parsed further.
                            if (SM != null && SM.ToUpper() == section && PARKEYVAL == 3)
                            {
                                string VAL = null;
                                string KEY = null;
                                int PARSM = PrsSLn(KEYVAL, out KEY, out VAL);
                                if (PARSM < 0)
                                {
                                    PARGET = -5;
                                    if (PARSM != -1)
                                    {
                                        ERR = "Chybný formát ini (jmeno=hodnota) na řádku " + line_i.ToString() + " - " + lin;
                                    }
                                    else
                                    {
                                        ERR = "Očekávána řádek ve tvaru jmeno=hodnota. Nenaleze na znak '=' na řádku " + line_i.ToString() + " - " + lin;
                                    }
                                    return PARGET;
                                }
                                string S0 = null;
                                string S1 = null;
                                string S2 = null;
                                string S3 = null;
                                // leng is the number of key parts and so the tree depth. Key parts
                                // are upper-cased while VAL is stored as read. A negative leng -n
                                // names the empty part, e.g. key "xxx." gives -2, reported as part
                                // 2.
                                leng = PrsKey(KEY, out S0, out S1, out S2, out S3);
                                if (leng >= 0)
                                {
                                    if (leng <= 0)
                                    {
                                        continue;
                                    }
                                    PARGET = 1;
                                    if (leng == 1)
                                    {
                                        VALUE.SET(VAL, S0.ToUpper(), null, null, null);
                                        continue;
                                    }
                                    if (leng == 2)
                                    {
                                        VALUE.SET(VAL, S0.ToUpper(), S1.ToUpper(), null, null);
                                        continue;
                                    }
                                    if (leng == 3)
                                    {
                                        VALUE.SET(VAL, S0.ToUpper(), S1.ToUpper(), S2.ToUpper(), null);
                                        continue;
                                    }
                                    if (leng != 4)
                                    {
                                        continue;
                                    }
                                    PARGET = 1;
                                    VALUE.SET(VAL, S0.ToUpper(), S1.ToUpper(), S2.ToUpper(), S3.ToUpper());
                                    continue;
                                }
                                else
                                {
                                    PARGET = -6;
                                    ERR = string.Concat((-1 * leng).ToString(), ". Část jména klíče je text o nulové délce: ", line_i.ToString(), " - ", lin);
                                    return PARGET;
                                }
                            }
                        }
                        return PARGET;
                    }
                }
                return PARGET;
            }
            else
            {
                ERR = "Nenalezen soubor ini " + file;
                PARGET = -1;
            }
            return PARGET;
        }

        /// <summary>
        /// Looks up upper-case keys because GET upper-cases every key part it stores.
        /// </summary>
        public static void GET_TEST()
        {
            MTree mTree = new MTree();
            string ERR = null;
            GET(ref ERR, "test", mTree, "c:\\Program Files\\Micronetics\\MSMWS\\Program\\doktor.ini");
            mTree.GET("VERSION");
            mTree.GET("NETTYPE");
            mTree.GET("DATABASE", "PRACOVNI", "LOCAL", "PATH");
            mTree.GET("DATABASE", "DATA", "LOCAL", "PATH");
        }

        public static void TEST()
        {
            E_TEST();
            undupC_TEST();
            dupC_TEST();
            BldKey_TEST();
            fndEq_TEST();
            PrsKey_TEST();
            PrsSLn_TEST();
            PrsLn_TEST();
            GET_TEST();
        }

        public static void undupC_TEST()
        {
        }
        /// <summary>
        /// Encodes each part with encKey and joins the parts with single dots, the form PrsKey
        /// splits. It stops at the first null or empty part, so ("A", "B.C", null, "D") gives
        /// "A.B..C".
        /// </summary>
        private static string BldKey(string s0, string s1, string s2, string s3)
        {
            StringBuilder enc = new StringBuilder();
            if (s0 != null && s0.Length > 0)
            {
                enc.Append(encKey(s0));
                if (s1 != null && s1.Length > 0)
                {
                    enc.Append('.');
                    enc.Append(encKey(s1));
                    if (s2 != null && s2.Length > 0)
                    {
                        enc.Append('.');
                        enc.Append(encKey(s2));
                        if (s3 != null && s3.Length > 0)
                        {
                            enc.Append('.');
                            enc.Append(encKey(s3));
                        }
                    }
                }
            }
            return enc.ToString();
        }

        /// <summary>
        /// Reverses encKey, e.g. "a..b==c" becomes "a.b=c".
        /// </summary>
        private static string decKey(string s)
        {
            return undupC(undupC(s, '.'), '=');
        }

        /// <summary>
        /// Doubles every c, e.g. "ahoj.cau." with '.' becomes "ahoj..cau..".
        /// </summary>
        private static string dupC(string s, char c)
        {
            return s.Replace(new string(c, 1), new string(c, 2));
        }

        private static string E(string s, int start)
        {
            return E(s, start, start);
        }

        /// <summary>
        /// Returns the 1-based inclusive substring start..stop, clamping stop to the length, or an
        /// empty string when start is past the end or stop &lt; start; start must be at least 1.
        /// E("123", 1, 10) is "123" and E("123", 2, 2) is "2". The parsers rely on the empty case
        /// for empty names, e.g. "[]".
        /// </summary>
        private static string E(string s, int start, int stop)
        {
            string sub;
            if (s.Length >= start && stop >= start)
            {
                if (stop > s.Length)
                {
                    stop = s.Length;
                }
                sub = s.Substring(start - 1, stop - start + 1);
            }
            else
            {
                sub = "";
            }
            return sub;
        }

        private static string encKey(string s)
        {
            return dupC(dupC(s, '.'), '=');
        }

        private static void E_TEST()
        {
            E("123", 1);
            E("123", 2);
            E("123", 2, 2);
            E("123", 1, 3);
            E("123", 1, 10);
        }

        private static int F(string s, char c, int begin)
        {
            return F(s, new string(c, 1), begin);
        }

        /// <summary>
        /// Searches for sub from 1-based position begin and returns the 1-based position just after
        /// the match, or 0 if there is none. F("a=b", "=", 1) finds index 1 and returns 3, the
        /// position of 'b', so callers take result - 2 as the last character before the match.
        /// </summary>
        private static int F(string s, string sub, int begin)
        {
            begin = s.IndexOf(sub, begin - 1);
            if (begin == -1)
            {
                begin = 0;
            }
            else
            {
                begin += 1 + sub.Length;
            }
            return begin;
        }

        private static int F(string s, string sub)
        {
            return F(s, sub, 1);
        }

        private static int F(string s, char c)
        {
            return F(s, c, 1);
        }

        private static int fndEq(string s, char c)
        {
            return fndEq(s, c, 1);
        }

        /// <summary>
        /// Returns the position just after the first c at or after pos that is not part of a
        /// doubled pair, or 0. save_eq holds a candidate. A c directly after it (pos - save_eq ==
        /// 1) makes an escaped pair and clears the candidate, while a later c or the end of the
        /// string confirms it. "a.b" gives 3 and "a..b" gives 0; in "..." the first two dots pair,
        /// so the third gives 4.
        /// </summary>
        private static int fndEq(string s, char c, int pos)
        {
            int save_eq = 0;
            while (true)
            {
                pos = F(s, c, pos);
                if (pos == 0 || (save_eq > 0 & pos - save_eq > 1))
                {
                    break;
                }
                if (save_eq <= 0)
                {
                    save_eq = pos;
                }
                else
                {
                    save_eq = 0;
                }
            }
            return save_eq;
        }

        /// <summary>
        /// Searching from position 3, "a.b.." gives 0 and "a.b..." gives 7.
        /// </summary>
        private static void fndEq_TEST()
        {
            fndEq("..", '.');
            fndEq("...", '.');
            fndEq(".", '.');
            fndEq("a.", '.');
            fndEq("a..", '.');
            fndEq("a.b..", '.', 3);
            fndEq("a.b...", '.', 3);
        }

        /// <summary>
        /// Splits key at unescaped dots into up to four decoded parts and returns the count, or -n
        /// when part n is empty. "xxx.yyy" gives 2 ("xxx", "yyy"), "xxx." gives -2 and "." gives
        /// -1. Text after a fourth separator is not returned.
        /// </summary>
        private static int PrsKey(string key, out string S0, out string S1, out string S2, out string S3)
        {
            int res;
            int l;
            int save_l;
            S3 = null;
            S2 = null;
            S1 = null;
            S0 = null;
            l = 1;
            save_l = 1;
            l = fndEq(key, '.', l);
            // fndEq returns the position after the dot, so l - 2 ends the part just before it;
            // with no further dot the part runs to the end of the key.
            S0 = decKey(E(key, save_l, (l == 0 ? key.Length : l - 2)));
            if (S0.Length == 0)
            {
                return -1;
            }
            res = 1;
            if (l > 0)
            {
                save_l = l;
                l = fndEq(key, '.', l);
                S1 = decKey(E(key, save_l, (l == 0 ? key.Length : l - 2)));
                if (S1.Length == 0)
                {
                    return -2;
                }
                res = 2;
                if (l > 0)
                {
                    save_l = l;
                    l = fndEq(key, '.', l);
                    S2 = decKey(E(key, save_l, (l == 0 ? key.Length : l - 2)));
                    if (S2.Length == 0)
                    {
                        return -3;
                    }
                    res = 3;
                    if (l > 0)
                    {
                        save_l = l;
                        l = fndEq(key, '.', l);
                        S3 = decKey(E(key, save_l, (l == 0 ? key.Length : l - 2)));
                        if (S3.Length == 0)
                        {
                            return -4;
                        }
                        res = 4;
                    }
                }
            }
            return res;
        }

        private static void PrsKey_TEST()
        {
            string S0;
            string S1;
            string S2;
            string S3;
            PrsKey(".", out S0, out S1, out S2, out S3);
            PrsKey("xxx.", out S0, out S1, out S2, out S3);
            PrsKey("xxx.yyy", out S0, out S1, out S2, out S3);
            PrsKey("1..Cast klice.klic cast: 2 obsahuje == (rovna se)...3..cast klice.x", out S0, out S1, out S2, out S3);
        }

        /// <summary>
        /// Classifies a line by its first non-blank character: 0 for a blank line, 1 for a ';'
        /// comment, 2 for a section header, 3 for anything else, and -1 for a '[' without ']'. For
        /// 2, SECTION is set to the text between '[' and the next ']'; for 3, KEYVAL is the line
        /// minus leading spaces and tabs. For "  [Db] x", i is 3, F returns 7 and SECTION is
        /// E(line, 4, 5) = "Db"; text after ']' is ignored.
        /// </summary>
        private static int PrsLn(string line, out string SECTION, out string KEYVAL)
        {
            int i;
            SECTION = null;
            KEYVAL = null;
            string c = null;
            i = 1;
            while (i <= line.Length)
            {
                char LC = line[i - 1];
                if (" \t".IndexOf(LC) == -1)
                {
                    c = new string(LC, 1);
                    break;
                }
                else
                {
                    i++;
                }
            }
            if (c == null)
            {
                return 0;
            }
            char chr1 = c[0];
            if (chr1 == ';')
            {
                return 1;
            }
            else
            {
                if (chr1 != '[')
                {
                    KEYVAL = E(line, i, line.Length);
                    return 3;
                }
                int closeb = F(line, "]", i + 1);
                if (closeb == 0)
                {
                    return -1;
                }
                SECTION = E(line, i + 1, closeb - 2);
                return 2;
            }
        }

        private static void PrsLn_TEST()
        {
            string S;
            string KV;
            PrsLn("  Version=2", out KV, out S);
        }

        /// <summary>
        /// Splits at the first unescaped '=' and returns 1, or -1 if there is none. KEY keeps its
        /// escapes for PrsKey and VAL is not decoded. So "a==b=c" gives KEY "a==b" (later decoded
        /// to "a=b") and VAL "c", while "a=b=c" gives VAL "b=c".
        /// </summary>
        private static int PrsSLn(string keyVal, out string KEY, out string VAL)
        {
            int eq_pos = fndEq(keyVal, '=');
            KEY = null;
            VAL = null;
            if (eq_pos == 0)
            {
                return -1;
            }
            KEY = E(keyVal, 1, eq_pos - 2);
            VAL = E(keyVal, eq_pos, keyVal.Length);
            return 1;
        }

        private static void PrsSLn_TEST()
        {
            string K;
            string V;
            PrsSLn("Version=2", out K, out V);
        }

        /// <summary>
        /// Collapses pairs left to right, so "a..." with '.' becomes "a..".
        /// </summary>
        private static string undupC(string s, char c)
        {
            return s.Replace(new string(c, 2), new string(c, 1));
        }
    }
}
