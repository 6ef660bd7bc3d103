// valvivex.eNeschopenka.Tools.Tool is named plainly across the part (ComStarter aliases it).
// Types that 021's files use under their plain names and that other parts hold: JsonTool and Json (023,
// namespace valvivex.Tools, where 021's own StreamConventor also stands), IExceptionWriter, InitializeDocW and
// IServerIDInitializeDoc (023),
// VALVIVEX.Tools.Helpers.ConversionHelper (025), FormHitTest (006), the NETMSXML2 interop (013).
global using valvivex.Tools;
global using IExceptionWriter = valvivex.interaction.IExceptionWriter;
global using InitializeDocW = valvivex.interaction.InitializeDocW;
global using IServerIDInitializeDoc = valvivex.interaction.IServerIDInitializeDoc;
global using ConversionHelper = VALVIVEX.Tools.Helpers.ConversionHelper;
global using FormHitTest = VALVIVEX.Tools.UI.Common.FormHitTest;
global using valvivex.eNeschopenka.Tools;
