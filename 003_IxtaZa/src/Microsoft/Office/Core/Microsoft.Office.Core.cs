/*
 * A local MsoTriState, tied to Office's type by TypeIdentifier; msoTrue is -1, not 1.
 */
namespace Microsoft.Office.Core
{
    [System.Runtime.InteropServices.TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoTriState")]
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateToggle = -3,
        msoTriStateMixed = -2
    }
}
