/*
 * Holds a fixed catalog of table definitions, each a table name with its ordered column names, and
 * lets callers look one up by name regardless of case. The static generator builds a fresh array
 * of definitions on every call. Each builder instance turns that array into its own dictionary in
 * the constructor, and GetTableDef reads only from that dictionary, returning null for an unknown
 * name. No definition is replaced after construction, though the column arrays themselves stay
 * writable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace raldezo.VelsaTo
{
    /// <summary>
    /// Indexer ma case insensitive => sqlite jej nema casesensisitive, ale ja delam vyhledavani v jsonu takze tam mam casesensitive ... 
    /// </summary>
    public class AssistTableSchemaBuilder
    {
        /// <summary>
        /// Keyed by table name with OrdinalIgnoreCase. It is filled once in the constructor and
        /// only read afterwards, so one instance serves repeated lookups without rebuilding the
        /// catalog.
        /// </summary>
        private Dictionary<string, ValvivexTaleSchemaDef> schemaCatalog;

        /// <summary>
        /// Each construction calls the generator again, so separate builders share neither
        /// dictionaries nor definition objects.
        /// </summary>
        public AssistTableSchemaBuilder()
        {
            // ToDictionary uses the default case-sensitive comparer, so the keys are lowered
            // first. Two definitions whose names differ only in case then collide right here and
            // throw ArgumentException when the builder is constructed.
            var defs = GenerateAllValvivexTableSchemaDefs().ToDictionary(def => def.TableName.ToLowerInvariant());
            // Copying into a dictionary with OrdinalIgnoreCase makes lookups ignore case without
            // culture rules, so "PatientMasterData" and "PATIENTMASTERDATA" both find the
            // "patientmasterdata" entry on any machine culture.
            this.schemaCatalog = new Dictionary<string, ValvivexTaleSchemaDef>(defs, StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Public and static, so callers can enumerate every definition without a builder. Each
        /// call returns a new array of new definitions, so changing it affects neither later calls
        /// nor existing builders.
        /// </summary>
        public static ValvivexTaleSchemaDef[] GenerateAllValvivexTableSchemaDefs()
        {
            // Each entry gives a table name and its columns in a fixed order, all in lowercase.
            // Most tables begin with id and patientid. The exceptions: patientmasterdata starts
            // with patientid; patientidmappingpraxisarchiv holds only two patient id columns; and
            // the form diagnosis tables and oprecord carry a column named after another table's id
            // (formhospid, formrefid, formutwid, patientfilebenefitrecordid) instead of patientid.
            // Table names must stay unique ignoring case, or constructing a builder fails. A new
            // table added here becomes findable through GetTableDef at once, with no other
            // registration.
            ValvivexTaleSchemaDef[] defs = new ValvivexTaleSchemaDef[]
            {
new ValvivexTaleSchemaDef("patientmasterdata",new string[]{"patientid","sex","dayofbirth","streetandstreetnumber","city","postalcode","phonenumber","emailaddress","nameaffix","lastname","firstname","title","kindofinsurance","treatingphysicianid","insurancecompanyname","insurancecompanyid","insurantid","pregnancystatus","expectedmaternitydate","practiceid","vxpatientnumber","vxpatientuid","vxinstitutionuid","treatingphysicianname","state","faxnumber","phoneoffice","mobilenumber","countrycode","nationality","deceased","withoutinsuranceproof","latestrecallinfo","selectiondiscriminator","employer","jobdescription","riskinformation","remark","photofilepath","nursing","addressenhancement","cityofbirth","formofaddress","insurancebasictariff","insurancetariff","invoiceaddresscity","invoiceaddressenhancement","invoiceaddressfirstname","invoiceaddresslastname","invoiceaddresspostalcode","invoiceaddressstreet","invoiceaddressstreetflatnumber","legalrepresentativeaddressenhancement","legalrepresentativecity","legalrepresentativefirstname","legalrepresentativelastname","legalrepresentativepostalcode","legalrepresentativestreet","legalrepresentativestreetflatnumber","regionaluniqueinsurantnumber","specialgroup","streetflatnumber","streetname"}),
new ValvivexTaleSchemaDef("patientfilediagnosisrecord",new string[]{"id","patientid","date","diagnosiscatalog","diagnosiscode","addition","localisation","reliability","desc","diagnosiscodingsystem","diagnosiscodingsystemcatalogversion","diagnosiscodingsystemoid","diagnosiseffectivetimebegin","diagnosiseffectivetimeend","diagnosisstatus","diagnosisstatuscatalogversion","diagnosistext","diagnosistextfromcatalog","diagnosistime","informationsource","informationsourcecatalogversion","ispermanentdiagnosis","laterallocalization","laterallocalizationcatalogversion","userid","datarecordid","lastmodified","created","treatmentcaseid","valuedate"}),
new ValvivexTaleSchemaDef("patientfilemedicationrecord",new string[]{"id","patientid","date","idofmedicine","atc","quantity","permanent","desc","atccode","atccodingsystem","atccodingsystemcatalogversion","atccodingsystemoid","atcname","amount","beginofmed","dosageformcode","dosageformcodingsystem","dosageformcodingsystemcatalogversion","dosageformcodingsystemoid","dosageformname","endofmed","intervalnumber","intervaltime","isrepeat","longinterval","longintervalcatalogversion","prodcode","prodcodingsystem","prodcodingsystemcatalogversion","prodcodingsystemoid","prodname","roacode","roacodingsystem","roacodingsystemcatalogversion","roacodingsystemoid","roaname","remarks","singledoseunit","singledoseunitcatalogversion","singledosevalue","singledosesevening","singledoseslunchtime","singledosesnight","singledosesmorning","singledosesperinterval","strengthunits","strengthunitscatalogversion","strengthvalue","substcode","substcodingsystem","substcodingsystemcatalogversion","substcodingsystemoid","substname","typeofamount","typeofamountcatalogversion","userid","packagesize","autidem","datarecordid","singledosesforenoon","singledosesafternoon","lastmodified","created","treatmentcaseid","treatingphysicianid","valuedate","ismedicationplanrecord","medicationplanrecordorigin","position","reason","singledosestext","typeofrecord","uniqueid"}),
new ValvivexTaleSchemaDef("patientfilelaboratoryrecord",new string[]{"id","patientid","date","informationsource","informationsourcecatalogversion","labarrivaldate","labid","labidcodingsystem","labidcodingsystemcatalogversion","labcodingsystem","labcodingsystemcatalogversion","labcodingsystemoid","qualitativeindicator","qualitativeindicatorcodingsystem","qualitativeindicatorcodingsystemcatalogversion","resultdate","resulttext","resultvalue","sampleid","samplingdate","standardvaluemax","standardvaluemin","standardvaluetext","testident","textualhints","uniquelabparamid","unit","uniquelabparamname","lastmodified","created","treatmentcaseid","valuedate","userid","unstructuredlabrecord"}),
new ValvivexTaleSchemaDef("biometricrecord",new string[]{"id","patientid","date","bodyheight","bodyheightunit","informationsourcebodyheight","bodyweight","bodyweightunit","informationsourcebodyweight","hipcircumference","hipcircumferenceunit","informationsourcehipcircumference","waistcircumference","waistcircumferenceunit","informationsourcewaistcircumference","bodyheightunitcatalogversion","bodyweightunitcatalogversion","hipcircumferenceunitcatalogversion","waistcircumferenceunitcatalogversion","informationsourcebodyheightcatalogversion","informationsourcebodyweightcatalogversion","informationsourcehipcircumferencecatalogversion","informationsourcewaistcircumferencecatalogversion","observationtime","lastmodified","created","valuedate","userid"}),
new ValvivexTaleSchemaDef("bloodpressurerecord",new string[]{"id","patientid","date","systolic","mean","diastolic","pulse","method","informationsource","diastolicbpr","informationsourcebp","informationsourcebpcatalogversion","informationsourcepulse","informationsourcepulsecatalogversion","methodcatalogversion","observationtime","systolicbpr","lastmodified","created","valuedate","userid"}),
new ValvivexTaleSchemaDef("bodytemperaturerecord",new string[]{"id","patientid","date","bodytemperature","bodytemperaturelocation","bodytemperaturelocationcatalogversion","bodytemperatureunit","bodytemperatureunitcatalogversion","informationsourcebodytemperature","informationsourcebodytemperaturecatalogversion","observationtime","lastmodified","created","valuedate","userid"}),
new ValvivexTaleSchemaDef("formhosp",new string[]{"id","patientid","date","recommendedhospital"}),
new ValvivexTaleSchemaDef("formhospdiagnosisrecord",new string[]{"id","formhospid","diagnosiscode","localisation","reliability"}),
new ValvivexTaleSchemaDef("formprescription",new string[]{"id","patientid","date","formtype","treatmentcaseid","prescriptiontypecode"}),
new ValvivexTaleSchemaDef("formref",new string[]{"id","patientid","date","physicianprofessionalgroup","professionalgroupdescription"}),
new ValvivexTaleSchemaDef("formrefdiagnosisrecord",new string[]{"id","formrefid","diagnosiscode","localisation","reliability","accident"}),
new ValvivexTaleSchemaDef("formutw",new string[]{"id","patientid","date","begin","end","reason","hzvspecificationhandling"}),
new ValvivexTaleSchemaDef("formutwdiagnosisrecord",new string[]{"id","formutwid","diagnosiscode","localisation","reliability"}),
new ValvivexTaleSchemaDef("medicationplan",new string[]{"id","patientid","barcodecontent","created","lastmodified","creatinin","intolerance","treatingphysicianid","userid","valuedate","currentpage","totalpages","instanceid"}),
new ValvivexTaleSchemaDef("pregnancyrecord",new string[]{"id","patientid","created","lastmodified","dateofconception","endofpregnancy","firstdaylastmenses","informationsource","typeofendofpregnancy","userid","informationsourcecatalogversion","valuedate","treatmentcaseid"}),
new ValvivexTaleSchemaDef("lactationrecord",new string[]{"id","patientid","date","beginoflactationperiod","endoflactationperiod","informationsource","informationsourcecatalogversion"}),
new ValvivexTaleSchemaDef("oprecord",new string[]{"id","patientfilebenefitrecordid","date","complication","cutcount","lokalization","opkey","opstext"}),
new ValvivexTaleSchemaDef("patientdocumentation",new string[]{"id","patientid","date","filename"}),
new ValvivexTaleSchemaDef("patientivrecord",new string[]{"id","patientid","ivid","ivstate"}),
new ValvivexTaleSchemaDef("patientfilebenefitrecord",new string[]{"id","patientid","feecatalog","benefitvalue","ivmoduleid","created","treatmentcaseid","valuedate","userid","diagnosiscode","factor","procedurevaluedescription","lastmodified","secondfactor","statement","treatingphysicianid","vatvalue"}),
new ValvivexTaleSchemaDef("smokingepisoderecord",new string[]{"id","patientid","date","beginofsmoking","endofsmoking","amount","packageyear","cigarettesperday","informationsource","informationsourcecatalogversion","smokingstatus","smokingstatuscatalogversion","lastmodified","created","userid","valuedate","treatmentcaseid"}),
new ValvivexTaleSchemaDef("labrecord",new string[]{"id","patientid","date","informationsource","labarrivaldate","labid","labparamcatalog","qualitativeindicator","resultdate","resulttext","resultvalue","sampleid","samplingdate","standardvaluemax","standardvaluemin","standardvaluetext","testident","testualhints","uniquelabparamid","unit"}),
new ValvivexTaleSchemaDef("patientidmappingpraxisarchiv",new string[]{"patientid","praxisarchivpatientid"}),
new ValvivexTaleSchemaDef("patientkvk",new string[]{"id","patientid","familienname","geburtsdatum","gueltigkeitsdatum","krankenkassenname","krankenkassennummer","namenszusatz","ortsname","postleitzahl","statusergaenzung","strassennamehausnummer","titel","vknr_wop_kennz","versichertennummer","versichertenstatus","vorname","wohnsitzlaendercode","date","besonderepersonengruppe"}),
new ValvivexTaleSchemaDef("patientfileallergyrecord",new string[]{"id","patientid","date","allergentext","allergyreactiontext","allergytext","lastmodified","valuedate"}),
new ValvivexTaleSchemaDef("anamneserecord",new string[]{"id","patientid","created","lastmodified","text","userid","valuedate"}),
new ValvivexTaleSchemaDef("patientcontractrecord",new string[]{"id","patientid","created","lastmodified","contractpartner","name","userid","valuedate","datarecordid","expectedenddate","realenddate","type"}),
new ValvivexTaleSchemaDef("patientrecall",new string[]{"id","patientid","created","lastmodified","valuedate","description","enddate","interval","physicianid","recalltypecode","treatmentcaseid","userid"}),
new ValvivexTaleSchemaDef("treatmentcase", new string[]{ "id", "patientid", "created", "lastmodified", "valuedate", "end", "userid" }),
new ValvivexTaleSchemaDef("patientfiledatarecord",new string[]{"id","patientid","created","valuedate","iconpath","module","referenceid","version","visible","data","description","userid","type"}),
new ValvivexTaleSchemaDef("patientfiledocument",new string[]{"id","patientid","created","valuedate","classification","description","metadata","mimetype","module","name","userid","deleteafterreceive","lastmodified","path","treatmentcaseid"}),
new ValvivexTaleSchemaDef("physiciantodo",new string[]{"id","patientid","created","lastmodified","valuedate","documentid","finished","finishedreason","headline","maturity","metadata","physicianid","todo","userid"}),
new ValvivexTaleSchemaDef("patientfilefindingsrecord",new string[]{"id","patientid","created","valuedate","findingstext","lastmodified","userid","treatmentcaseid"}),

            };
            // The array is returned as built, with 34 definitions.
            return defs;
        }

        /// <summary>
        /// A null tableName makes TryGetValue throw ArgumentNullException rather than return null.
        /// </summary>
        internal ValvivexTaleSchemaDef GetTableDef(string tableName)
        {
            ValvivexTaleSchemaDef def;
            // A missing name gives null instead of throwing, so callers must check the result. For
            // example, "unknowntable" returns null while "LabRecord" returns the labrecord
            // definition.
            if (!this.schemaCatalog.TryGetValue(tableName, out def))
            {
                def = null;
            }

            return def;
        }
    }

    /// <summary>
    /// Pairs a table name with its column names. Both fields are readonly, so neither can be
    /// reassigned after construction, but anyone holding a definition can still replace elements of
    /// the column array.
    /// </summary>
    public class ValvivexTaleSchemaDef
    {
        /// <summary>
        /// Columns keep exactly the order passed to the constructor; duplicate or null entries are
        /// not checked.
        /// </summary>
        public readonly string[] ColumnNames;
        /// <summary>
        /// Keeps its original casing; the catalog lowers only the dictionary key, never this field.
        /// </summary>
        public readonly string TableName;

        /// <summary>
        /// Both arguments are stored as given, including null. The array is not copied, so later
        /// changes to the caller's array show through ColumnNames.
        /// </summary>
        public ValvivexTaleSchemaDef(string tableName, string[] columnNames)
        {
            TableName = tableName;
            ColumnNames = columnNames;
        }
    }
}
