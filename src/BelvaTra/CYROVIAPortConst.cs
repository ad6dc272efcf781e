/*
 * Holds a shared port read limit, MAX_PORT_READ, set to 1024.
 */
namespace BelvaTra
{
    class CYROVIAPortConst
    {
        #region port read param
        public static readonly int MAX_PORT_READ = 1024;
        #endregion

    }

}
