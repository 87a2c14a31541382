/*
 * Reports writer progress as a total count and the number done.
 */
namespace CyvarioToGPX
{
	public delegate void WriterProgressEvent(int total, int done);
}
