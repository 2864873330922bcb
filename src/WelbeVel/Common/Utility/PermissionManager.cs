namespace WelbeVel.Common.Utility
{
    using System;
    using UnityEngine;
    
    /// <summary>
    /// Permission manager.
    /// </summary>
    public class PermissionManager : MonoBehaviour
    {
        /// <summary>
        /// Permission to write to external storage.
        /// </summary>
        public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";

        /// <summary>
        /// The permission granted.
        /// </summary>
        private const string PermissionGranted = "PERMISSION_GRANTED";

        /// <summary>
        /// The instance.
        /// </summary>
        private static PermissionManager instance;
        private AndroidJavaClass permissionManagerClass;

        /// <summary>
        /// The permission check callback.
        /// </summary>
        public System.Action<bool> PermissionCheckCallback;

        /// <summary>
        /// The permission request callback.
        /// </summary>
        public System.Action<bool> PermissionRequestCallback;

        /// <summary>
        /// Gets i.
        /// </summary>
        /// <value>The instance.</value>
        public static PermissionManager Instance
        {
            get 
            {
                // Created on first access and kept across scene loads, so one Java bridge serves
                // the whole app.
                if (instance != null)
                {
                    return PermissionManager.instance;
                }

                var go = new GameObject("PermissionManager");
                GameObject.DontDestroyOnLoad(go);

                PermissionManager.instance = go.AddComponent<PermissionManager>();
                PermissionManager.instance.Initialize();

                return PermissionManager.instance;
            }
        }

        /// <summary>
        /// Checks the permission.
        /// Will tell you if the permission is granted or not.
        /// </summary>
        /// <returns><c>true</c> if the permission is granted, <c>false</c> otherwise.</returns>
        public bool CheckPermission(string permission)
        {
            // Requires the Java plugin class; Initialize runs only through Instance, so a
            // component added in another way has no class here.
            return this.permissionManagerClass.CallStatic<bool>("checkPermissions", permission);
        }

        /// <summary>
        /// Checks the permission async.
        /// Will return actual value in a callback.
        /// </summary>
        /// <param name="permission">Permission.</param>
        /// <param name="permissionCallback">Permission callback.</param>
        public void CheckPermissionAsync(string permission, Action<bool> permissionCallback)
        {
            // Only one pending check is tracked; a second call before the answer replaces the
            // first callback.
            this.PermissionCheckCallback = permissionCallback;
            this.permissionManagerClass.CallStatic("checkPermissionAsync", permission);
        }

        /// <summary>
        /// Requests the permission.
        /// Will ask the user actual for the permission., Will return in callback.
        /// Make sure that you've added the correct permission to the manifest file.
        /// </summary>
        /// <param name="permission">Permission.</param>
        /// <param name="permissionRequestCallback">Permission request callback.</param>
        public void RequestPermission(string permission, Action<bool> permissionRequestCallback)
        {
            // Only one request is tracked at a time; a newer request's callback replaces an older
            // one.
            this.PermissionRequestCallback = permissionRequestCallback;
            this.permissionManagerClass.CallStatic("requestPermission", permission);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            this.permissionManagerClass = new AndroidJavaClass("com.dalderio.androidpermissions.PermissionManager");
        }

        /// <summary>
        /// Permissions the check callback internal.
        /// Remove the callback as well to prevent memory leaking.
        /// </summary>
        /// <param name="message">Message.</param>
        private void permissionCheckCallbackInternal(string message)
        {
            // Any message other than the exact granted text counts as denied.
            bool result = message == PermissionGranted;

            if (this.PermissionCheckCallback != null)
            {
                this.PermissionCheckCallback(result);
            }

            // Cleared after each answer so a later message without a pending request calls
            // nothing.
            this.PermissionCheckCallback = null;
        }

        /// <summary>
        /// Permissions the request callback internal.
        /// Remove the callback as well to prevent memory leaking.
        /// </summary>
        /// <param name="message">Message.</param>
        private void permissionRequestCallbackInternal(string message)
        {
            bool result = message == PermissionGranted;

            if (this.PermissionRequestCallback != null)
            {
                this.PermissionRequestCallback(result);
            }

            this.PermissionRequestCallback = null;
        }
    }
}
