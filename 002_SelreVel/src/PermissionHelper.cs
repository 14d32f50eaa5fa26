/*
 * Answers whether the code runs with unrestricted UI or file IO permission. It asks the security
 * manager once per kind and caches the answer in a static tri-state field.
 */
using System.Security;
using System.Security.Permissions;
using System.Windows;

namespace  SelreVel
{
    public class PermissionHelper
    {
        /// <summary>
        /// Cache states are -1 for not yet checked, 1 for granted and 0 for denied; the file IO
        /// field below uses the same encoding.
        /// </summary>
        static int _hasUIPermission = -1;
        static int _hasFileIOPermission = -1;

        public PermissionHelper()
        {
        }

        public static bool HasUIPermission
        {
            get
            {
                if (_hasUIPermission == -1)
                {
                    try
                    {
                        _hasUIPermission = SecurityManager.IsGranted(new UIPermission(PermissionState.Unrestricted)) ? 1 : 0;
                    }
                    catch (SecurityException)
                    {
                        // A security exception while asking counts as denied, so the check is not
                        // repeated.
                        _hasUIPermission = 0;
                    }
                }
                return (_hasUIPermission == 1);
            }
        }

        public static bool HasFileIOPermission
        {
            get
            {
                if (_hasFileIOPermission == -1)
                {
                    try
                    {
                        _hasFileIOPermission = SecurityManager.IsGranted(new FileIOPermission(PermissionState.Unrestricted)) ? 1 : 0;
                    }
                    catch (SecurityException)
                    {
                        _hasFileIOPermission = 0;
                    }
                }
                return (_hasFileIOPermission == 1);
            }
        }
    }
}
