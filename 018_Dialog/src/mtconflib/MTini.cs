using System;
using System.IO;
using System.Text;


namespace mtconflib
{
    public class MTini
    {
#if TRACE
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
#endif

	//Vrací nefatální chyby. Poslední parametr ERR je nutný dát "null:string".
	//Pokud ERR není null, je to chyba(v tomso kodu).

	//Vrátí podřetězec s, nebo tedy. Při použití mimo rámec stringu je nikdy nevyvolá chyba,
	//ale vrací "" výjimky v tomto plus v public jsou explanovány v metodách které ho užívají a informují informují tím, že vrací hodnoty kterými signalizují svůj neúspěch.

		private static string E(string s, int start)
		{
			return E(s,start,start);
		}
		
		private static string E(string s, int start, int stop)
		{
			string sub;
			if (s.Length >= start && stop >= start)
			{
				if (stop >s.Length)
				{	stop=s.Length;}
				sub = s.Substring(start-1,stop-start+1);
			}
			else
			{
				sub="";
			}
			return sub;
		}

#if TRACE
	private static void E_TEST()
	{
		E("123",1);
		E("123",2);
		E("123",2,2);
		E("123",1,3);
		E("123",1,10);
	}
#endif

	//příští pos za sub (nebo 0:int pokud se nenajde)
	//begin(počáteční pozice kurzoru), 1 je začátek řetezce, 0 je nemyslitelná hodnota (začneme vždy vpravo od 0!)
	//syntax je E(s,begin,pos-2) pokud se pos nenajde (pos=0) pak E(s,begin,s.Length)
	
		private static int F(string s, char c, int begin)
		{
			return F(s,new string(c,1),begin);
		}
		
		private static int F(string s, string sub, int begin )
		{
			begin = s.IndexOf(sub, begin-1);
			int pos =begin;
			if(pos== -1)
			{	begin = 0;}
			else	
			{	begin+= 1 + sub.Length;}	
			return begin;
		}

		private static int F(string s, string sub)
		{
			return F(s,sub,1);
		}

		private static int F(string s, char c)
		{
			return F(s,c,1);
		}

		private static string undupC(string s,char c)
		{
			return s.Replace(new string(c,2),new string(c,1));
		}

#if TRACE
	public static void undupC_TEST()
	{
		
	}
#endif

		private static string dupC(string s ,char c)
		{
			return s.Replace(new string(c,1),new string(c,2));
		}
		
#if TRACE
	public static void dupC_TEST()
	{
		
		dupC(".",'.');
		dupC("..",'.');
		dupC("ahoj.cau.",'.');
		
	}
#endif

		private static string encKey(string s)
		{
			string enc = dupC(s,'.');
			enc = dupC(enc,'=');
			return enc;
		}

		private static string BldKey(string s0,string s1, string s2, string s3)
		{
			StringBuilder enc= new StringBuilder();
			if (s0!=null && s0.Length > 0)
			{
				enc.Append(encKey(s0));
				if(s1!=null && s1.Length > 0)
				{
					enc.Append('.');
					enc.Append(encKey(s1));
					if(s2!=null && s2.Length > 0)
					{
						enc.Append('.');
						enc.Append(encKey(s2));
						if(s3!=null && s3.Length > 0)
						{
							enc.Append('.');
							enc.Append(encKey(s3));
						}
					}
				}
			}
			return enc.ToString();
		}

#if TRACE
	public static void BldKey_TEST()
	{
		
		BldKey("DATABAZE","DATA","UCI",null);
		BldKey(".","=","x.=",null);
		
	}
#endif

		private static int fndEq(string s ,char c)
		{
			return fndEq(s,c,1);
		}

		private static int fndEq(string s ,char c, int pos)
		{
		//najde samostatný char oddělovače (drzí se stringu)
			int save_eq = 0; //pos = toho rovnítka, save_eq = co jsem minule viděl
			while(true)
			{
				pos = F(s,c,pos);
				if(pos == 0 || (save_eq > 0 & pos - save_eq > 1))
				{
					break;
				}
				if(save_eq>0)
				{
					save_eq = 0;
				}
				else
				{
					save_eq = pos;
				}
			}//co se tak smyčka krázela
			return save_eq;
		}

#if TRACE
	private static void fndEq_TEST()
	{
		fndEq("..",'.');	
		fndEq("...",'.');
		fndEq(".",'.');
		fndEq("a.",'.');
		fndEq("a..",'.');
		fndEq("a.b..",'.',3);
		fndEq("a.b...",'.',3);	
	}
#endif

		private static string decKey(string s)
		{
			string dec = undupC(s,'.');
			dec = undupC(dec,'=');
			return dec;
		}

		private static int PrsKey(string key, out string S0, out string S1, out string S2, out string S3)
		{
		//vrací 1..4 počet částí, nebo -1..-4: (-1*n). část klíče má nulovou délku

			S0=null;
			S1=null;
			S2=null;
			S3=null;

			int l; 
			int save_l = 1;
			int pos = 1;
			int res;
		//zjisti první
			l=fndEq(key,'.',pos);
			S0 = decKey( E(key, pos, (l==0)?key.Length:l-2 ) );
			if(S0.Length == 0) //delka je 0
			{return -1;}
	
			res=1;
			if(l > 0) //zjisti...
			{
			//další
				save_l = l;
				l=fndEq(key,'.',l);
				S1 = decKey( E(key,save_l,(l==0)?key.Length:l-2) );
				if(S1.Length == 0) //delka je 0
				{return -2;}
			
				res=2;
				if(l > 0)//zjisti...
				{
				//další
					save_l = l;
					l=fndEq(key,'.',l);
					S2 = decKey(E(key, save_l, (l==0)?key.Length:l-2));
					if(S2.Length == 0)//delka je 0
					{return -3;}
				
					res=3;
					if(l > 0)//zjisti...$
					{
					//další
						save_l = l;
						l=fndEq(key,'.',l);
						S3 = decKey( E(key, save_l, (l==0)?key.Length:l-2) );
						if(S3.Length == 0)//delka je 0
						{return -4;}
					
						res=4;
					}
				}				
			}
			return res;
		} //PrsKey

#if TRACE

	private static void PrsKey_TEST()
	{
		string S0,S1,S2,S3;
		PrsKey(".",out S0,out S1,out S2,out S3);
		PrsKey("xxx.",out S0,out S1,out S2,out S3);
		PrsKey("xxx.yyy",out S0,out S1,out S2,out S3);
		PrsKey("1..Cast klice.klic cast: 2 obsahuje == (rovna se)...3..cast klice.x",out S0,out S1,out S2,out S3);
	}
	
#endif
	//vrací 1(OK),
	//-1("Očekávána řádek ve tvaru jmeno=hodnota. Nenaleze na znak '='. nebo pokud nejde ukočit enkódována sekvence tak,že dává E bez patřičného počtu znaků, tedy  nenaplní se do outu nic");
	
		private static int PrsSLn(string keyVal, out string KEY, out string VAL)
		{
			KEY=null;
			VAL=null;

			int eq_pos = fndEq(keyVal, '=');
		
			if( eq_pos == 0 )
			{ return -1; } //nenalezeno '='

			KEY = E(keyVal,1 , eq_pos-2);
			VAL = E(keyVal, eq_pos, keyVal.Length);

			return 1;
		}

#if TRACE
	private static void PrsSLn_TEST()
	{
		string K,V;
		PrsSLn("Version=2",out K,out V);
	}
#endif
	
	//vrací 1:komentář
	//      2:sekce
	//      3:řádek daty
	//-1 "Neukončená sekce"
		private static int PrsLn( string line , out string SECTION , out string KEYVAL)
		{
			SECTION=null;
			KEYVAL=null;
			string c=null;//první relevantní znak na začátku řádky. Pokud zůstane nas null, řádek je prázdný
			
		// Odstraň mezery (řádek je po odstranění vždy plný) - takový že v Parse raise není potřeba. 
		
			int i;
			for( i=1 ; i<=line.Length ; ++i)
			{
				char LC = line[i-1];
				if(" \t".IndexOf(LC) == -1)
				{
					c = new string(LC, 1); break;
				} //ignoruj mezery
			} //najdi první neprázdný znak
			
			if(c==null)
			{return 0;} //přeskoč prázdné řádky
			
			switch(c[0])
			{
				case ';':
					return 1;
					//komentář  //nedělám nic

				case '[':
					int closeb= F(line,"]", i+1);
					if( closeb ==  0 )
					{return -1;} //neukončená sekce

					SECTION = E( line/*sekce může být postavena z 1 do x znaků */ ,i+1 ,closeb-2 );
					return 2;

				default:

					KEYVAL = E(line, i, line.Length);

					return 3;

			}
		}

#if TRACE
	private static void PrsLn_TEST()
	{
		string S,KV;
		PrsLn("  Version=2",out KV,out S);
	}
#endif
	
		public static int GET(ref string ERR, string section/*section*/, MTree VALUE/*values data or tree where put data*/, string file/*ini file*/)
		{
			int PARGET=0;

			section = section.ToUpper();

			int line_i = 0; //counter of lines
			int PARKEYVAL = 0;		//for .. if
			int PARSM = 0; 			//for .. if
			int leng;
			string lin=null;
			
			bool fex=false; //file exists test.
				try
				{
					fex = File.Exists( file );
				}
			catch(Exception exe)
			{
				fex=false;
				//neni nalezen rewrite the para.
				PARGET=-2;
				ERR = "Selhalo nalezeni ini souboru " + file + " r:" + exe.ToString();
			}
		//good file to read.
			
			if(fex == true && PARGET >= 0)
			{
				StreamReader sr = null;
				try
				{
					sr= new StreamReader(file, Encoding.GetEncoding(1250));
				}
				catch( Exception exe)
				{
					PARGET = -3;
					ERR = "Selhalo otevření ini souboru " + file + " r:" + exe.ToString();
					//rewrite the para.
				}
				if(sr != null)
				{
					string SM, SEC;
					string KEY,VAL;
					using(sr)
					{
						SM = null;
						while((lin=sr.ReadLine())!=null)
						{
							++line_i;
							PARKEYVAL = PrsLn(lin, out SEC, out VAL); //parsing des lignes
							if(PARKEYVAL<0)
							{
								PARGET = -4;
								switch(PARKEYVAL)
								{
									case -1:
										ERR = "Neukončená sekce na řádku " +line_i+" - "+ lin;
										break;

									default:
										ERR = "Chybný formát ini na řádku " +line_i+" - "+ lin;
										break;
								}
								break;
							}

							if(PARKEYVAL==2)
							{
							///vstupujeme do sekce(nová)
								SM = SEC;
							}

							if(SM != null && SM.ToUpper()==section && PARKEYVAL==3)
							{
							//sekce je nejaka a odpovidajici a nachazime se na radce zapisu
								PARSM = PrsSLn(VAL,out KEY,out VAL);

								if(PARSM<0)
								{
									PARGET = -5;
									switch(PARSM)
									{
										case -1:
											ERR = "Očekávána řádek ve tvaru jmeno=hodnota. Nenaleze na znak '=' na řádku " + line_i + " - "+lin;
											break;
										default:
											ERR = "Chybný formát ini (jmeno=hodnota) na řádku " +line_i+" - "+ lin;
											break;
									}
									break;
								}

							//mam pravej zapis a obsah je testovani obsahu zapisu.
								string S0,S1,S2,S3;

								leng = PrsKey(KEY,out S0,out S1,out S2,out S3);
								if( leng < 0)
								{
									PARGET = -6;
									ERR = ((-1) * leng) + ". část jména klíče je text o nulové délce: " + line_i + " - "+lin;
									break;
								}
								else if( leng > 0 )//vrátilo tak mate naplneno a jedem na to.
								{
									PARGET=1;
									if( leng == 1)
									{VALUE.SET( VAL, S0.ToUpper() ); }
									if( leng == 2)
									{VALUE.SET( VAL, S0.ToUpper(), S1.ToUpper() ); }
									if( leng == 3)
									{VALUE.SET( VAL, S0.ToUpper(), S1.ToUpper(), S2.ToUpper() ); }
									if( leng == 4)
									{VALUE.SET( VAL, S0.ToUpper(), S1.ToUpper(), S2.ToUpper(), S3.ToUpper() ); }
								}
							}
						} //while
					} //using
				} //sr != null
			} //have file
		
		   else //fex == false
			{
				ERR = "Nenalezen soubor ini " + file;
				//soubor neexistuje
				PARGET=-1;
			}
			
			return PARGET;
		}//GET
	
#if TRACE
	public static void GET_TEST()
	{		
		MTree V = new MTree();

		string ERR=null;
		
		GET(ref ERR,"test",V,"c:\\Program Files\\Micronetics\\MSMWS\\Program\\doktor.ini");
		V.GET("VERSION");
		V.GET("NETTYPE");
		V.GET("DATABASE","PRACOVNI","LOCAL","PATH");
		V.GET("DATABASE","DATA","LOCAL","PATH");
	}
#endif
	}//MTini
}
