/*
 * Holds one shared step counter, CurrentStep, starting at zero.
 */
using System.Windows.Forms;
namespace BelvaTra
{
    class MDMProtocolChecker
    {
        public static int CurrentStep = 0;
    }
}
