/*
 * Names the three argument modes a Getopt option may have: none, required or optional.
 */
namespace Gnu.Getopt
{
	public enum Argument
	{
		No,Required,Optional
	};
}
