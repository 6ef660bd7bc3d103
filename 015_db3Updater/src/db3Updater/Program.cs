/*
 * Updates several databases in one run from command-line options, using built-in schema-upgrade
 * scripts. fillChanges builds one ordered script list per database kind. Main parses the options,
 * sends trace output to stdout, an optional window and optional log files, then walks each -b
 * path. Paths whose last part ends in .pg go to postgreUpdater. Other paths are matched by file
 * name to db3Database with the right script list, to brevirdatabase or to brevirUpdater. Failures
 * are written to stderr in code page 852 and become a negative exit code, and a -g window stays
 * open at the end until it is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using conftool;

namespace db3Updater {
	class Program {
		/// <summary>
		/// Appends to the two lists it is given and returns a third, new list for b2b, so one call
		/// yields all three. Order within each list matters: the first script creates manifest with
		/// schemaVersion '1', and each later one ends by writing a schemaVersion value into
		/// manifest.
		/// </summary>
		private static List<string> fillChanges(List<String> ecommunicationSql, List<String> emessageSql){
			// Fragments are joined with no separators, so tokens rely on brackets, quotes or
			// semicolons to stay apart. For example, the next script produces
			// "[BookOfSubmissions]ADD", which parses because the closing bracket ends the
			// identifier.
			ecommunicationSql.Add( "create table manifest(property varchar(100) not null primary key,value varchar(200));insert into manifest (property, value) values ('schemaVersion', '1');"
				+ "CREATE TABLE [BookOfSubmissions]("
				+ "[GUID] [uniqueidentifier] NOT NULL PRIMARY KEY,"
				+ "[Created] [datetime] NOT NULL,"
				+ "[HCPCode] [nvarchar](8) NOT NULL,"
				+ "[HICCode] [nvarchar](4) NOT NULL,"
				+ "[RequestType] [int] NOT NULL,"
				+ "[State] [int] NOT NULL,"
				+ "[SubmissionID] [nvarchar](50) NULL,"
				+ "[InvoiceNumber] [nvarchar](50) NULL,"
				+ "[UserName] [nvarchar](125) NULL,"
				+ "[SentDate] [datetime] NULL,"
				+ "[KDavkaContent] [ntext] NULL,"
				+ "[FDavkaContent] [ntext] NULL,"
				+ "[ServerResponse] [image] NULL,"
				+ "[Protocol] [ntext] NULL,"
				+ "[Request] [ntext] NULL"
				+ ")" );
			// These earlier scripts update manifest without a WHERE clause, so every manifest row
			// gets the new value. Only from the script that sets '8' onward is the update limited
			// to the schemaVersion row.
			ecommunicationSql.Add( " ALTER TABLE [BookOfSubmissions]"
				+ "ADD [PeriodFrom][datetime] NULL;"
				+ "ALTER TABLE [BookOfSubmissions]"
				+ "ADD [PeriodTo][datetime] NULL;"
				+ "UPDATE manifest SET value = '2';" );
			ecommunicationSql.Add( "ALTER TABLE [BookOfSubmissions]ADD [TotalSum][numeric(18,2)] NULL;"
					+ "UPDATE manifest SET value = '3';" );
			ecommunicationSql.Add( "ALTER TABLE [BookOfSubmissions]ADD [Creator] [nvarchar](125) NULL;"
				+ "UPDATE manifest SET value = '4';" );
			// Mailbox is created before MailboxMessage in the same batch because
			// MailboxMessage.GUID_Mailbox references Mailbox.GUID. The two tables also forbid
			// duplicate (MailboxID, HICCode) and (GUID_Mailbox, MessageID) pairs respectively.
			ecommunicationSql.Add( "CREATE TABLE Mailbox("
				+ "[GUID] [uniqueidentifier] NOT NULL PRIMARY KEY,"
				+ "[MailboxID] [nvarchar](50) NOT NULL,"
				+ "[HICCode] [nvarchar](3) NOT NULL,"
				+ "[Name] [nvarchar](100) NULL,"
				+ "[Description] [nvarchar](500) NULL,"
				+ "UNIQUE([MailboxID], [HICCode])"
				+ ");"
				+ "CREATE TABLE MailboxMessage("
				+ "[GUID] [uniqueidentifier] NOT NULL PRIMARY KEY,"
				+ "[Created] [datetime] NOT NULL,"
				+ "[GUID_Mailbox] [uniqueidentifier] NOT NULL "
				+ "CONSTRAINT [MailboxMessage_Mailbox_ForeignKey] REFERENCES [Mailbox]([GUID]),"
				+ "[MessageID] [nvarchar](50) NOT NULL,"
				+ "[Delivered] [datetime] NULL,"
				+ "[HasAttachments] [int] NOT NULL,"
				+ "[IsNew] [int] NOT NULL,"
				+ "[IsRead] [int] NOT NULL,"
				+ "[IsDeleted] [int] NOT NULL ,"
				+ "[SubmissionID] [nvarchar](50) NULL,"
				+ "[Creator] [nvarchar](125) NULL,"
				+ "[Text] [ntext] NULL,"
				+ "[Notice] [ntext] NULL,"
				+ "[Rawbytes]  [image] NULL,"
				+ "UNIQUE([GUID_Mailbox], [MessageID])"
				+ ");"
				+ "UPDATE manifest SET value = \"5\";" );
			// Only rows with HICCode '201' whose MailboxID equals the old text exactly, accented
			// letter included, are rewritten; other mailboxes keep their IDs.
			ecommunicationSql.Add( "UPDATE Mailbox SET  MailboxID = 'SchrankaZZ'"
				+ "WHERE HICCODE = '201' AND MailboxID = 'Schránka ZZ';"
				+ "UPDATE manifest SET value = '6';" );
			ecommunicationSql.Add( "ALTER TABLE [BookOfSubmissions]ADD UserDescription [nvarchar](125) NULL;"
				+ "UPDATE manifest SET value = '7';" );
			// Applies to mailbox messages of HICCode '111' whose SubmissionID has 9 characters and
			// starts with 'KO' or 'FO'. It keeps characters 2 to 9, since substr counts from 1 and
			// takes 8 characters: 'KO1234567' becomes 'O1234567'.
			ecommunicationSql.Add( "update MailboxMessage set SubmissionID = substr(SubmissionID, 2, 8) "
				+ "where GUID_Mailbox in (select GUID from Mailbox where HICCode = '111') and length(SubmissionID) = 9 and (substr(SubmissionID, 1, 2) = 'KO' or substr(SubmissionID, 1, 2) = 'FO');"
				+ "UPDATE manifest SET value = '8' WHERE property = 'schemaVersion';" );
			// Attachments point to a submission through GUID_BookOfSubmissions, but no foreign-key
			// constraint is declared here, unlike MailboxMessage.
			ecommunicationSql.Add( "CREATE TABLE [BookOfSubmissionAttachment] ( [GUID] [uniqueidentifier] NOT NULL PRIMARY KEY, [GUID_BookOfSubmissions] [uniqueidentifier] NOT NULL, [MyOrder] [int] NOT NULL, [HasAlreadyBeenSent] [int] NOT NULL, [Name] [nvarchar](255) NOT NULL, [Content] [image] NULL  );"
				+ "     UPDATE manifest SET value = '10' WHERE property = 'schemaVersion'; ");
			// Changes no schema; it only raises the stored version to '11'.
			ecommunicationSql.Add( "UPDATE manifest SET value = '11' WHERE property = 'schemaVersion'; " );




			// archiv repeats every fronta column and adds server time, a status defaulting to -1,
			// status time and a deleted flag. manifest is created last in the same batch.
			emessageSql.Add("CREATE TABLE fronta (smsid UNIQUEIDENTIFIER NOT NULL primary key,idproduct VARCHAR(8) NOT NULL,iddatabase UNIQUEIDENTIFIER NOT NULL,idambulance varchar(36) NOT NULL,iduser INT NOT NULL,nameuser VARCHAR(60),idpac INT,insurancepac varchar(10),forenamepac varchar(60),surnamepac varchar(60),datetime varchar(19),mobileterm VARCHAR(40),text VARCHAR(800),serverusername varchar(30) not null);"
				+ "CREATE TABLE archiv (smsid UNIQUEIDENTIFIER NOT NULL primary key,idproduct VARCHAR(8) NOT NULL,iddatabase UNIQUEIDENTIFIER NOT NULL,idambulance varchar(36) NOT NULL,iduser INT NOT NULL,nameuser VARCHAR(60),idpac INT,insurancepac varchar(10),forenamepac varchar(60),surnamepac varchar(60),datetime varchar(19),mobileterm VARCHAR(40),text VARCHAR(800),serverusername varchar(30) not null,datetimeserver varchar(19),statussms integer default ('-1'),datetimestatus varchar(19),deleted boolean);CREATE TABLE manifest(property varchar(100) not null primary key,value varchar(200));insert into manifest (property, value) values ('schemaVersion', '1');");

			emessageSql.Add("CREATE TABLE phrases (phraseid UNIQUEIDENTIFIER not null primary key,idproduct varchar(8) not null,iddatabase UNIQUEIDENTIFIER not null,idambulance varchar(36) not null,name varchar(60) not null,text VARCHAR(800) not null);"
				+ "UPDATE manifest SET value = '2';");
			emessageSql.Add("CREATE TABLE \"dosle\" (smsid UNIQUEIDENTIFIER NOT NULL primary key,mobileoriginate VARCHAR(40),text VARCHAR(800),smsidkonzulta VARCHAR(40),receivetimekonzulta varchar(19),mobileterminate VARCHAR(40),idproduct VARCHAR(8) NOT NULL,iddatabase UNIQUEIDENTIFIER NOT NULL,idambulance varchar(36) NOT NULL,serverusername varchar(30) not null,receivetimecgm varchar(19),idpac INT,insurancepac varchar(10),forenamepac varchar(60),surnamepac varchar(60),viewed int);"
				+ "UPDATE manifest SET value = '3';");
			// Time columns are 19-character text, and these defaults are the lowest and highest
			// values in that form. Existing rows take the defaults, so they get an unbounded
			// validity window.
			emessageSql.Add("ALTER TABLE archiv ADD validfrom VARCHAR(19) DEFAULT ('0001-01-01T00:00:00');"
				+ "ALTER TABLE archiv ADD validto VARCHAR(19) DEFAULT ('9999-12-31T23:59:59');"
				+ "ALTER TABLE archiv ADD sendplan VARCHAR(19) DEFAULT ('0001-01-01T00:00:00');"
				+ "ALTER TABLE fronta ADD validfrom VARCHAR(19) DEFAULT ('0001-01-01T00:00:00');"
				+ "ALTER TABLE fronta ADD validto VARCHAR(19) DEFAULT ('9999-12-31T23:59:59');"
				+ "UPDATE manifest SET value = '4';");
			emessageSql.Add("CREATE TABLE configsms (recordid int not null primary key, fromEbooking int);UPDATE manifest SET value = '5';");
			// The table created as "dosle" in quotes is referred to unquoted here; both name the
			// same table.
			emessageSql.Add("ALTER TABLE archiv ADD smsidexternal VARCHAR(40);ALTER TABLE archiv ADD idprovider INT; ALTER TABLE dosle ADD idprovider INT;UPDATE manifest SET value = '6';");
			emessageSql.Add("ALTER TABLE configsms ADD maxAutonomSms INT;ALTER TABLE fronta ADD autonommodedt VARCHAR(19) DEFAULT ('0001-01-01T00:00:00');ALTER TABLE archiv ADD inautonommode BOOLEAN;UPDATE manifest SET value = '7';");
			// Only raises the version to '8'; no table changes.
			emessageSql.Add("UPDATE manifest SET value = '8';");
			emessageSql.Add("ALTER TABLE fronta ADD smscontext VARCHAR(256);ALTER TABLE archiv ADD smscontext VARCHAR(256);UPDATE manifest SET value = '9';");
			emessageSql.Add("ALTER TABLE dosle ADD deleted boolean;UPDATE manifest SET value = '10';");

			// Unlike the other two lists, the b2b list is local and reaches Main only through the
			// return value.
			List<String> b2bsql = new List<string>();
			// The tables form a key chain: each adds one column to the previous table's primary
			// key, ending with datecreated and the BLOB payload.
			b2bsql.Add("CREATE TABLE b2b (typpozadavku INT, PRIMARY KEY (typpozadavku));"
				+ "CREATE TABLE b2bklic (typpozadavku INT, klic varchar(50), PRIMARY KEY (typpozadavku, klic));"
				+ "CREATE TABLE b2bklicdatum (typpozadavku INT, klic varchar(50), datum varchar(10), PRIMARY KEY (typpozadavku, klic, datum));"
				+ "CREATE TABLE b2bklicdatumdata (typpozadavku INT, klic varchar(50), datum varchar(10), datecreated varchar(27), data BLOB, PRIMARY KEY (typpozadavku, klic, datum, datecreated));"
				+ "create table manifest( property varchar(100) not null primary key,value varchar(200));insert into manifest (property, value) values (\"schemaVersion\", \"1\");");
			// Drops and recreates manifest rather than updating it, so any rows other than
			// schemaVersion are lost and schemaVersion is reset to '2'.
			b2bsql.Add("DROP TABLE IF EXISTS manifest;" + 
				"CREATE TABLE manifest(property VARCHAR(100) NOT NULL PRIMARY KEY,value VARCHAR(200));" + 
				"INSERT INTO manifest (property, value) VALUES (\"schemaVersion\", '2'); ");
			return b2bsql;
	}

		/// <summary>
		/// Returns 0 when everything succeeds. Otherwise the code is -1 for option, path or
		/// PostgreSQL errors, -2 for b2b, -3 for ecommunication, -4 for brevir and -5 for letak. A
		/// later failure overwrites an earlier code, so only the last one survives. An emessage
		/// failure returns -6 at once, skipping the remaining paths, the -g window and the closing
		/// trace.
		/// </summary>
		static int Main( string[] args )
		{
			TraceLogWindow tl = null;
			int returnValue = 0;
			// With a default value of "1" the switch is on unless application configuration turns
			// it off; most trace lines below depend on it.
			BooleanSwitch bs = new BooleanSwitch( "db3", "trasovani db3updateru", "1" );
			// Console output is encoded in code page 852. The writer is closed when this block
			// ends, after the -g window loop.
			using (StreamWriter writer = new StreamWriter( Console.OpenStandardOutput( ), Encoding.GetEncoding( 852 ) )){
				try {
					List<String> ecomSql = new List<string>();
					List<String> emesSql = new List<string>();
					List<String> b2bSql = fillChanges(ecomSql, emesSql);

					// These two lines run before this method attaches any listener, so they reach
					// only listeners already registered, such as ones from configuration.
					Trace.WriteIf( bs.Enabled, DateTime.Now.ToString( "s" ) );
					Trace.WriteLineIf( bs.Enabled, "zacatek behu db3updateru" );
					Trace.Indent( );
					// In the option string a colon marks an option that takes an argument: -b, -r,
					// -l and -p need one, -g does not.
					Gnu.Getopt.Getopt g = new Gnu.Getopt.Getopt( "db3updater", args, "b:r:l:gp:?" );
					int c;
					List<string> dbPaths = new List<string>( );
					string letRevision = null;
					string pgConfPath = null;
					// Added before the option loop, so stdout sees everything traced from here on,
					// including the -l and -g handling.
					Trace.Listeners.Add( new TextWriterTraceListener( writer ) );
					// -b may be repeated and accumulates paths; -r and -p keep their last value;
					// each -l opens one more log file.
					while ((c = g.getopt( )) != -1) {
						switch (c) {
							case 'g':
								// The window is shown now, but its message loop only runs at the
								// end through Application.Run.
								tl = new TraceLogWindow( );
								Trace.Listeners.Add( new TextWriterTraceListener( tl.Writer ) );
								tl.Show( );
								break;
							case 'b':
								dbPaths.Add( g.Optarg );
								break;
							case 'r':
								letRevision = g.Optarg;
								break;
							case 'l':
								// The file is opened for appending with FileShare.ReadWrite, so
								// other writers are not locked out. AutoFlush pushes every trace
								// line to disk immediately.
								var logWriter = new StreamWriter( new FileStream( g.Optarg, FileMode.Append, FileAccess.Write, FileShare.ReadWrite ) );
								logWriter.AutoFlush = true;
								Trace.Listeners.Add( new TextWriterTraceListener( logWriter, "log" ) );
								Trace.WriteIf( bs.Enabled, "zacatek behu db3updateru: " );
								Trace.WriteLineIf( bs.Enabled, DateTime.Now.ToString( "s" ) );
								Trace.Indent( );
								break;
							case 'p':
								pgConfPath = g.Optarg;
								break;
							// Unknown options throw here; the outer catch turns this into exit
							// code -1 before any database is touched.
							case '?':
								throw new InvalidOperationException(String.Format("zadán neznamý parametr \"{0}\" na příkazové řádce", Char.ConvertFromUtf32(g.Optopt)));
							default:
								throw new InvalidOperationException( String.Format( "zadán neznamý parametr \"{0}\" na příkazové řádce", Char.ConvertFromUtf32(g.Optopt)));
						}
					}
					// Without a -b nothing can be updated, so brief usage goes to the trace and
					// the run fails with -1.
					if (dbPaths.Count == 0) {
						Trace.WriteLineIf( bs.Enabled, "-b cesta_k_db3_databazi [-g] [-l log_soubor] [-r resultLetRev]" );
						Trace.WriteLineIf( bs.Enabled, "-g ... zobrazi gui" );
						throw new InvalidOperationException( "Na příkazové řádce je nutné zadat alespoň jeden parametr -b" );
					}

					foreach (string db3paths in dbPaths) {
						Trace.WriteLineIf( bs.Enabled, String.Format( "db3paths: {0}", db3paths ) );
						// A -b value may hold several ';'-separated parts, and the first part's
						// file name without extension picks the updater: "C:\data\emessage.db3"
						// gives "emessage".
						String[] s = db3paths.Split( new char[] { ';' } );
						String fn = Path.GetFileNameWithoutExtension( s[0] );
						// PostgreSQL is chosen when the last part, with a trailing quote removed,
						// ends in .pg. "admin;shop.pg" gives user "admin" and database "shop.pg";
						// a lone "shop.pg" uses user "postgres" and the whole value as the
						// database name.
						if (Path.GetExtension(s[s.Length -1].TrimEnd('"')) == ".pg") {
							string username;
							string dbname;
							if (s.Length > 1) {
								username = s[0];
								dbname = s[1];
							} else {
								username = "postgres";
								dbname = db3paths;
							}
							try {
								// The port is resolved again for every such path from the file
								// given with -p; that path stays null if -p was not used.
								string port = PostgresConfig.ResolvePgPort(pgConfPath);
								Trace.WriteLineIf(bs.Enabled, string.Format("[{0}|{1} zacatek vytvoreni postgresUpdateru s parametry db3cesta {2} port {3}]", bs.DisplayName, DateTime.Now.ToString("s"), db3paths, port));
								postgreUpdater updater = new postgreUpdater(dbname, port, username);
								updater.UpdateSchema();
							} catch (Exception e) {
								using (StreamWriter errorWriter = new StreamWriter(Console.OpenStandardError(), Encoding.GetEncoding(852))) {
									errorWriter.WriteLine(string.Format("Chyba při aktualizaci schematu {0} v postgresu. Popis: {1}", fn, e.Message));
								}
								Trace.WriteLine(string.Format("Exception: {0}",e.ToString()));
								returnValue = -1;
							}
							// Skips the file-name dispatch, which would otherwise also try to
							// match the .pg entry.
							continue;
						}
						// A file name that matches none of these cases is skipped without any
						// message.
						switch (fn) {
							
							case "emessage":
								try {
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} zacatek aktualizace emessage.db3 {1}|+{2}, pocet skriptu{3}]", bs.DisplayName, DateTime.Now.ToString( "s" ), db3paths, emesSql.Count ) );
									// db3Database receives the path and the emessage script list
									// prepared by fillChanges.
									db3Database em = new db3Database( db3paths, emesSql );
									em.UpdateDatabase( );
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} konec aktualizace emessage.db3|{1}]", bs.DisplayName, DateTime.Now.ToString( "s" ) ) );
								} catch (Exception e) {
									using (StreamWriter errorWriter = new StreamWriter( Console.OpenStandardError( ), Encoding.GetEncoding( 852 ) )) {
										errorWriter.WriteLine( "Chyba při aktualizaci databáze CGMesek: " + e.Message );
									}
									Trace.WriteLine( "chyba při tvorbě emessage: " + e.ToString( ) );
									return -6;
								}
								break;
							case "b2bdb":
								try {
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} zacatek aktualizace b2bdb.db3 {1}|+{2}, pocet skriptu{3}]", bs.DisplayName, DateTime.Now.ToString( "s" ), db3paths, b2bSql.Count ) );
									db3Database b2b = new db3Database( db3paths, b2bSql );
									b2b.UpdateDatabase( );
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} konec aktualizace b2bdb.db3|{1}]", bs.DisplayName, DateTime.Now.ToString( "s" ) ) );
								} catch (Exception e) {
									using (StreamWriter errorWriter = new StreamWriter( Console.OpenStandardError( ), Encoding.GetEncoding( 852 ) )) {
										errorWriter.WriteLine( "Chyba při aktualizaci databáze eKontrolu - Kontaktujte hotline. Popis: " + e.Message );
									}
									Trace.WriteLineIf( bs.Enabled, "b2b chyba: " + e.ToString( ) );
									returnValue = -2;
								}
								break;
							case "ecommunication":
								try {

									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} zacatek aktualizace ecommunication.db3 {1}|+{2}, pocet skriptu{3}]", bs.DisplayName, DateTime.Now.ToString( "s" ), db3paths, ecomSql.Count ) );
									db3Database ec = new db3Database( db3paths, ecomSql );
									ec.UpdateDatabase( );
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} konec aktualizace ecommunication.db3|{1}]", bs.DisplayName, DateTime.Now.ToString( "s" ) ) );
								} catch (Exception e) {
									using (StreamWriter errorWriter = new StreamWriter( Console.OpenStandardError( ), Encoding.GetEncoding( 852 ) )) {
										errorWriter.WriteLine( "Chyba při aktualizaci databáze edávek - Kontaktujte hotline. Popis: " + e.Message );
									}
									Trace.WriteLineIf( bs.Enabled, "ecommunication chyba: " + e.ToString( ) );
									returnValue = -3;
								}
								break;
							case "brevir":
								try {
									// The read-only flag is cleared so the file can be changed,
									// then set again afterwards on both success and failure.
									// Setting Normal or ReadOnly replaces all other attributes as
									// well.
									if ((File.GetAttributes( db3paths ) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
										File.SetAttributes( db3paths, FileAttributes.Normal );
									}
									brevirdatabase bdp = new brevirdatabase( db3paths );
									bdp.IsWrongBrevir( );
									File.SetAttributes( Path.GetFullPath( db3paths ), FileAttributes.ReadOnly );
								} catch (Exception e) {

									using (StreamWriter errorWriter = new StreamWriter( Console.OpenStandardError( ), Encoding.GetEncoding( 852 ) )) {
										errorWriter.WriteLine( String.Format( "[{0}| chyba pri fixu brevire - stare: {1}]", bs.DisplayName, e.ToString( ) ) );
									}
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0}| chyba pri fixu brevire - stare: {1}]", bs.DisplayName, e.ToString( ) ) );
									File.SetAttributes( Path.GetFullPath( db3paths ), FileAttributes.ReadOnly );
									returnValue = -4;
								}
								break;
							case "letak":
								// A letak entry needs a second ';' part naming the change folder.
								// Without it this line throws outside the inner try, and the outer
								// catch ends the run with -1. Quotes and a trailing backslash are
								// stripped: letak.db3;"C:\changes\" gives C:\changes.
								String folder4changes = s[1].Trim( '"' ).TrimEnd( '\\' );
								String fullFolder4Changes = String.Format( "{0}", folder4changes );
								String neededDbPath =s[0].Trim( '"' );

								try {
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0}|cesta k letak.db3 {1}|cesta k change db {2}| result letak revision {3}]", bs.DisplayName, neededDbPath, fullFolder4Changes, letRevision ) );
									// The revision passed with -r is forwarded here and is null if
									// -r was absent.
									brevirUpdater brevirUpdaterObject = new brevirUpdater( neededDbPath, fullFolder4Changes, letRevision );
									if (brevirUpdaterObject.IsNeedApplyChangeCommands( )) {
										brevirUpdaterObject.ApplyChangeCommands( );
									}

									// Change files matching change*db3* are removed after success
									// and on both failure paths below. Their attributes are reset
									// first so read-only files can be deleted.
									foreach (string fileForDelete in Directory.GetFiles( fullFolder4Changes, "change*db3*" )) {
										Trace.WriteLineIf( bs.Enabled, String.Format( "[{0}|mazani change db {1}]", bs.DisplayName, fileForDelete ) );
										File.SetAttributes( fileForDelete, FileAttributes.Normal );
										File.Delete( fileForDelete );
									}
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0}|konec aktualizace brevíře {1}]", bs.DisplayName, DateTime.Now.ToString( "s" ) ) );

								} catch (NewerBrevirInstalledException e) {
									using (StreamWriter errorWriter = new StreamWriter( Console.OpenStandardError( ), Encoding.GetEncoding( 852 ) )) {
										errorWriter.WriteLine( String.Format( "Chyba při aktualizacI PC BREVÍŘ. {0}", e.Message ) );
									}
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} Chyba při aktualizaci PC BREVÍŘ: {1}]", bs.DisplayName, e.ToString( ) ) );
									foreach (string fileForDelete in Directory.GetFiles( fullFolder4Changes, "change*db3*" )) {
										Trace.WriteLineIf( bs.Enabled, String.Format( "[{0}|mazani change db {1}]", bs.DisplayName, fileForDelete ) );
										File.SetAttributes( fileForDelete, FileAttributes.Normal );
										File.Delete( fileForDelete );
									}
									// The letak database is set read-only again after a failed
									// update, as in the brevir case.
									File.SetAttributes( Path.GetFullPath( s[0] ), FileAttributes.ReadOnly );
									returnValue = -5;

								} catch (Exception e) {
									using (StreamWriter errorWriter = new StreamWriter( Console.OpenStandardError( ), Encoding.GetEncoding( 852 ) )) {
										errorWriter.WriteLine( String.Format( "Chyba při aktualizacI PC BREVÍŘ. \r\nK odstranění těchto potíží použijte nejnovější plnou verzi vašeho produktu. (AMICUS - www.product-one.example/hotfix, PC DOKTOR - www.product-two.example/hotfix, PC DENT - www.product-three.example/hotfix). \n\nPopis: {0}", e.Message ) );
									}
									Trace.WriteLineIf( bs.Enabled, String.Format( "[{0} Chyba při aktualizaci PC BREVÍŘ: {1}]", bs.DisplayName, e.ToString( ) ) );
									foreach (string fileForDelete in Directory.GetFiles( fullFolder4Changes, "change*db3*" )) {
										Trace.WriteLineIf( bs.Enabled, String.Format( "[{0}|mazani change db {1}]", bs.DisplayName, fileForDelete ) );
										File.SetAttributes( fileForDelete, FileAttributes.Normal );
										File.Delete( fileForDelete );
									}
									File.SetAttributes( Path.GetFullPath( s[0] ), FileAttributes.ReadOnly );
									returnValue = -5;
								}
								break;
						}
					}
					
				} catch (Exception e) {
					Trace.WriteLineIf( bs.Enabled, e.ToString( ) );
					using (StreamWriter errorWriter = new StreamWriter( Console.OpenStandardError(), Encoding.GetEncoding(852) )){
						errorWriter.WriteLine( String.Format( "Popis selhání:{0} \r\nVyjímka{1}", e.Message, e.ToString() ) );
					}
					returnValue = -1;
				}
				// Application.Run blocks until the window is closed, so its trace output stays
				// visible even after a failure.
				if (tl!=null) {
					Application.Run( tl );
				}
				Trace.WriteIf( bs.Enabled, "konec:" );
				Trace.WriteLineIf( bs.Enabled, DateTime.Now.ToString( "s" ) );
			}
			return returnValue;
		}
	}
}
