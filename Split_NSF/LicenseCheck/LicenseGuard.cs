/*
 * Keeps a static licensed flag that starts false; Check has an empty body.
 */
namespace LicenseCheck
{
    class LicenseGuard
    {
        static bool isLicensed = false;
        internal static void Check()
        {
        }
    }
}
