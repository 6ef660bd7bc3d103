using System;
using System.IO;
using System.Text;

namespace raldezo.PCDR
{
    public class MTini
    {

        public static void BldKey_TEST()
        {
            BldKey("DATABAZE", "DATA", "UCI", (string)null);
            BldKey(".", "=", "x.=", (string)null);
        }

        public static void dupC_TEST()
        {
            dupC(".", '.');
            dupC("..", '.');
            dupC("ahoj.cau.", '.');
        }

        public static int GET(ref string ERR, string section, MTree VALUE, string file)
        {
            int num = 0;
            section = section.ToUpper();
            int num1 = 0;
            int num2 = 0;
            int num3 = 0;
            string str = null;
            bool flag = File.Exists(file);
            try
            {
                flag = File.Exists(file);
            }
            catch (Exception exception)
            {
                Exception exception1 = exception;
                num = -2;
                ERR = string.Concat("Selhalo nalezeni ini souboru ", file, " r:", exception1.ToString());
            }
            if (flag && num >= 0)
            {
                StreamReader streamReader = null;
                try
                {
                    streamReader = new StreamReader(file, System.Text.Encoding.GetEncoding(1250));
                }
                catch (Exception exception3)
                {
                    num = -3;
                    ERR = "Selhalo otevření ini souboru " + file + " r:" + exception3.ToString();
                }
                if (streamReader != null)
                {
                    using (streamReader)
                    {
                        string str1 = null;
                        while ((str = streamReader.ReadLine()) != null)
                        {
                            num1++;
                            string str2 = null;
                            string str3 = null;
                            num2 = PrsLn(str, out str3, out str2);
                            if (num2 < 0)
                            {
                                num = -4;
                                if (num2 != -1)
                                {
                                    ERR = "Chybný formát ini na řádku " + num1.ToString() + " - " + str;
                                }
                                else
                                {
                                    ERR = "Neukončení sekce na řádku " + num1.ToString() + " - " + str;
                                }
                                return num;
                            }
                            if (num2 == 2)
                            {
                                str1 = str3;
                            }
                            if (str1 != null && str1.ToUpper() == section && num2 == 3)
                            {
                                string str4 = null;
                                string str5 = null;
                                int num4 = PrsSLn(str2, out str5, out str4);
                                if (num4 < 0)
                                {
                                    num = -5;
                                    if (num4 != -1)
                                    {
                                        ERR = "Chybný formát ini (jmeno=hodnota) na řádku " + num1.ToString() + " - " + str;
                                    }
                                    else
                                    {
                                        ERR = "Očekávána řádek ve tvaru jmeno=hodnota. Nenaleze na znak '=' na řádku " + num1.ToString() + " - " + str;
                                    }
                                    return num;
                                }
                                string str6 = null;
                                string str7 = null;
                                string str8 = null;
                                string str9 = null;
                                num3 = PrsKey(str5, out str6, out str7, out str8, out str9);
                                if (num3 >= 0)
                                {
                                    if (num3 <= 0)
                                    {
                                        continue;
                                    }
                                    num = 1;
                                    if (num3 == 1)
                                    {
                                        VALUE.SET(str4, str6.ToUpper(), null, null, null);
                                        continue;
                                    }
                                    if (num3 == 2)
                                    {
                                        VALUE.SET(str4, str6.ToUpper(), str7.ToUpper(), null, null);
                                        continue;
                                    }
                                    if (num3 == 3)
                                    {
                                        VALUE.SET(str4, str6.ToUpper(), str7.ToUpper(), str8.ToUpper(), null);
                                        continue;
                                    }
                                    if (num3 != 4)
                                    {
                                        continue;
                                    }
                                    num = 1;
                                    VALUE.SET(str4, str6.ToUpper(), str7.ToUpper(), str8.ToUpper(), str9.ToUpper());
                                    continue;
                                }
                                else
                                {
                                    num = -6;
                                    ERR = string.Concat((-1 * num3).ToString(), ". Část jména klíče je text o nulové délce: ", num1.ToString(), " - ", str);
                                    return num;
                                }
                            }
                        }
                        return num;
                    }
                }
                return num;
            }
            else
            {
                ERR = "Nenalezen soubor ini " + file;
                num = -1;
            }
            return num;
        }

        public static void GET_TEST()
        {
            MTree mTree = new MTree();
            string str = null;
            GET(ref str, "test", mTree, "c:\\Program Files\\Micronetics\\MSMWS\\Program\\doktor.ini");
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
        private static string BldKey(string s0, string s1, string s2, string s3)
        {
            StringBuilder empty = new StringBuilder();
            if (s0 != null && s0.Length > 0)
            {
                empty.Append(encKey(s0));
                if (s1 != null && s1.Length > 0)
                {
                    empty.Append('.');
                    empty.Append(encKey(s1));
                    if (s2 != null && s2.Length > 0)
                    {
                        empty.Append('.');
                        empty.Append(encKey(s2));
                        if (s3 != null && s3.Length > 0)
                        {
                            empty.Append('.');
                            empty.Append(encKey(s3));
                        }
                    }
                }
            }
            return empty.ToString();
        }

        private static string decKey(string s)
        {
            return undupC(undupC(s, '.'), '=');
        }

        private static string dupC(string s, char c)
        {
            return s.Replace(new string(c, 1), new string(c, 2));
        }

        private static string E(string s, int start)
        {
            return E(s, start, start);
        }

        private static string E(string s, int start, int stop)
        {
            string str;
            if (s.Length >= start && stop >= start)
            {
                if (stop > s.Length)
                {
                    stop = s.Length;
                }
                str = s.Substring(start - 1, stop - start + 1);
            }
            else
            {
                str = "";
            }
            return str;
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

        private static int fndEq(string s, char c, int pos)
        {
            int num = 0;
            while (true)
            {
                pos = F(s, c, pos);
                if (pos == 0 || (num > 0 & pos - num > 1))
                {
                    break;
                }
                if (num <= 0)
                {
                    num = pos;
                }
                else
                {
                    num = 0;
                }
            }
            return num;
        }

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

        private static int PrsKey(string key, out string S0, out string S1, out string S2, out string S3)
        {
            int num;
            int num1;
            int num2;
            string str = null;
            S3 = null;
            S2 = str;
            S1 = str;
            S0 = str;
            num1 = 1;
            num2 = 1;
            num1 = fndEq(key, '.', num1);
            S0 = decKey(E(key, num2, (num1 == 0 ? key.Length : num1 - 2)));
            if (S0.Length == 0)
            {
                return -1;
            }
            num = 1;
            if (num1 > 0)
            {
                num2 = num1;
                num1 = fndEq(key, '.', num1);
                S1 = decKey(E(key, num2, (num1 == 0 ? key.Length : num1 - 2)));
                if (S1.Length == 0)
                {
                    return -2;
                }
                num = 2;
                if (num1 > 0)
                {
                    num2 = num1;
                    num1 = fndEq(key, '.', num1);
                    S2 = decKey(E(key, num2, (num1 == 0 ? key.Length : num1 - 2)));
                    if (S2.Length == 0)
                    {
                        return -3;
                    }
                    num = 3;
                    if (num1 > 0)
                    {
                        num2 = num1;
                        num1 = fndEq(key, '.', num1);
                        S3 = decKey(E(key, num2, (num1 == 0 ? key.Length : num1 - 2)));
                        if (S3.Length == 0)
                        {
                            return -4;
                        }
                        num = 4;
                    }
                }
            }
            return num;
        }

        private static void PrsKey_TEST()
        {
            string str;
            string str1;
            string str2;
            string str3;
            PrsKey(".", out str, out str1, out str2, out str3);
            string str4;
            string str5;
            string str6;
            string str7;
            PrsKey("xxx.", out str4, out str5, out str6, out str7);
            string str8;
            string str9;
            string str10;
            string str11;
            PrsKey("xxx.yyy", out str8, out str9, out str10, out str11);
            string str12;
            string str13;
            string str14;
            string str15;
            PrsKey("1..Cast klice.klic cast: 2 obsahuje == (rovna se)...3..cast klice.x", out str12, out str13, out str14, out str15);
        }

        private static int PrsLn(string line, out string SECTION, out string KEYVAL)
        {
            int num;
            string str;
            SECTION = null;
            KEYVAL = null;
            string str1 = null;
            num = 1;
            while (num <= line.Length)
            {
                char chr = line[num - 1];
                if (" \t".IndexOf(chr) == -1)
                {
                    str1 = new string(chr, 1);
                    break;
                }
                else
                {
                    num++;
                }
            }
            if (str1 == null)
            {
                return 0;
            }
            char chr1 = str1[0];
            if (chr1 == ';')
            {
                return 1;
            }
            else
            {
                if (chr1 != '[')
                {
                    KEYVAL = E(line, num, line.Length);
                    return 3;
                }
                int num1 = F(line, "]", num + 1);
                if (num1 == 0)
                {
                    return -1;
                }
                SECTION = E(line, num + 1, num1 - 2);
                return 2;
            }
        }

        private static void PrsLn_TEST()
        {
            string str;
            string str1;
            PrsLn("  Version=2", out str1, out str);
        }

        private static int PrsSLn(string keyVal, out string KEY, out string VAL)
        {
            int num = fndEq(keyVal, '=');
            int num1 = num;
            KEY = null;
            VAL = null;
            if (num == 0)
            {
                return -1;
            }
            KEY = E(keyVal, 1, num1 - 2);
            VAL = E(keyVal, num1, keyVal.Length);
            return 1;
        }

        private static void PrsSLn_TEST()
        {
            string str;
            string str1;
            PrsSLn("Version=2", out str, out str1);
        }

        private static string undupC(string s, char c)
        {
            return s.Replace(new string(c, 2), new string(c, 1));
        }
    }
}
