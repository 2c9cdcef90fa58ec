/*
 * Private is 0, so a visibility field that is never set reads as Private.
 */
namespace TeamAnalysis.Models
{
	public enum TeamVisibilityType
	{
		Private,
		Internal,
		Public
	}
}
