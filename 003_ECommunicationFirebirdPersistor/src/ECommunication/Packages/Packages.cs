// The e-communication host's contract: namespace of the submission packages. The plug-in only imports it
// (using ECommunication.Packages) and uses none of its types.
namespace ECommunication.Packages
{
}
