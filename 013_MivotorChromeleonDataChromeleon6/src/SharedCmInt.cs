/*
 * Keeps one SDK interface object per thread, created lazily and logged on in one of three ways:
 * automatically, through the logon dialog for a given user id, or silently with credentials. The
 * object is created inside a side-by-side activation scope, and the code checks that the SDK left
 * the FPU control word unchanged. If the SDK is rejected on that ground, the rejection is stored
 * for the whole process, so all threads fail quickly from then on. The public entry points are
 * marked Synchronized, so they lock on the type and run one at a time across threads, even though
 * the state they touch is per thread.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    public static class SharedCmInt
    {
        /// <summary>
        /// One SDK instance per thread, each with its own logon flags.
        /// </summary>
        [ThreadStatic]
        private static CmInt sm_CmInt;

        /// <summary>
        /// sm_SuccessfulLogon holds the outcome of the last logon, and sm_Initialized records
        /// whether any logon was attempted on this thread. InitSDK() retries the automatic logon
        /// until both are true.
        /// </summary>
        [ThreadStatic]
        private static Boolean sm_SuccessfulLogon;
        [ThreadStatic]
        private static Boolean sm_Initialized;

        /// <summary>
        /// Why the SDK was rejected; the SDK stays loaded with the changed FPU state, so every
        /// later creation on any thread fails the same way instead of checking again.
        /// </summary>
        private static Exception sm_SdkRejection;

        /// <summary>
        /// Each access runs the automatic InitSDK, so reading Instance may create the SDK object
        /// and start or retry a logon. The object returned belongs to the calling thread.
        /// </summary>
        internal static CmInt Instance
        {
            get
            {
                InitSDK();
                return sm_CmInt;
            }
        }

        /// <summary>
        /// Creates the thread's SDK object if needed but does not log on. User mode counts as
        /// enabled only when the SDK returns exactly 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static Boolean IsUserModeEnabled()
        {
            CreateFirstCmInt();
            return (sm_CmInt.IsCmUserModeEnabled() == 1);
        }

        /// <summary>
        /// Returns true only when this call created the object; an existing object is kept
        /// unchanged.
        /// </summary>
        internal static Boolean CreateFirstCmInt()
        {
            Boolean result = false;

            if (sm_CmInt == null)
            {
                CreateCmIntAndLoadSDK();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Fails at once with the stored rejection once any thread has seen the SDK change the FPU
        /// state.
        /// </summary>
        private static void CreateCmIntAndLoadSDK()
        {
            if (sm_SdkRejection != null)
            {
                throw new Chromeleon6SDKException(Resources.ErrorCM6SDKCannotBeLoaded, sm_SdkRejection);
            }
            try
            {
                if (sm_CmInt == null)
                {
                    // _controlfp with a zero mask reads the floating-point control word without
                    // changing it. The value read before creation is compared with the value after
                    // creating the object and reading Version, which detects any change made by
                    // loading the SDK.
                    int fpuStateBefore = UnsafeNativeMethods.GetFpuState();
                    using (var sxsScope = new SDKSideBySideActivationContextScope())
                    {
                        sm_CmInt = new CmIntClass();
                        String version = sm_CmInt.Version;
                        int fpuStateAfter = UnsafeNativeMethods.GetFpuState();
                        if (fpuStateAfter != fpuStateBefore)
                        {
                            // We cannot successfully run Chromeleon 6 with this CM6 SDK version as the SDK changed FPU stack state. The FPU state is determined by precision, rounding,
                            // and exception control such as enabled exceptions. Changes of the FPU state may make the process crash.
                            String message = String.Format(CultureInfo.CurrentCulture, Resources.ErrorUnsupportedSDKVersion, version);
                            throw new NotSupportedException(message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A null instance means the COM creation itself failed, which is reported as not
                // registered. Otherwise creation succeeded but a later step failed: the object is
                // dropped, and an FPU change is recorded in sm_SdkRejection for all threads.
                if (sm_CmInt == null)
                {
                    throw new Chromeleon6SDKException(Resources.ErrorCM6SDKNotRegistered, e);
                }
                else
                {
                    sm_CmInt = null;
                    if (e is NotSupportedException)
                    {
                        sm_SdkRejection = e;
                    }
                    throw new Chromeleon6SDKException(Resources.ErrorCM6SDKCannotBeLoaded, e);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static Boolean InitSDK()
        {
            CreateFirstCmInt();

            // A repeat call after a successful logon does nothing, while a failed logon makes the
            // automatic logon run again. The method returns true whatever the logon outcome.
            if (!sm_Initialized ||
                !sm_SuccessfulLogon)
            {
                using (new SDKSideBySideActivationContextScope())
                {
                    sm_SuccessfulLogon = DoAutoLogon(sm_CmInt);
                    sm_Initialized = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Always runs the logon dialog again, even if this thread is already logged on, and stores
        /// the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void InitSDK(string userId)
        {
            CreateFirstCmInt();

            using (new SDKSideBySideActivationContextScope())
            {
                sm_SuccessfulLogon = GetCm6LogonDialogResult(sm_CmInt, userId);
                sm_Initialized = true;
            }
        }

        /// <summary>
        /// Always runs a silent logon with the given credentials and returns the result. A null
        /// argument throws ArgumentNullException from DoSilentCm6Logon.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool InitSDK(CmCredentials cmCredentials)
        {
            CreateFirstCmInt();

            using (new SDKSideBySideActivationContextScope())
            {
                sm_SuccessfulLogon = DoSilentCm6Logon(sm_CmInt, cmCredentials);
                sm_Initialized = true;
            }
            return sm_SuccessfulLogon;
        }

        /// <summary>
        /// Uses the thread-local credentials silently only when they exist and are of the silent
        /// type. In every other case the dialog opens with the name of the user in
        /// LogonData.LoggedOnUser.
        /// </summary>
        private static Boolean DoAutoLogon(ICmInt instance)
        {
            if ((Cm6LogonData.ThreadLocalCmCredentials == null) ||
                (Cm6LogonData.ThreadLocalCmCredentials.CmType != CredentialTypes.SilentCmLogon))
            {
                return RunCm6LogonDialogUsingChromeleon7UserId(instance);
            }

            return DoSilentCm6Logon(instance, Cm6LogonData.ThreadLocalCmCredentials);
        }

        private static Boolean DoSilentCm6Logon(ICmInt instance, CmCredentials cmCredentials)
        {
            if (cmCredentials == null)
                throw new ArgumentNullException("cmCredentials");

            // When user mode is not enabled, the credentials' user id goes to the dialog logon
            // instead, and the type check below is skipped.
            if (instance.IsCmUserModeEnabled() != 1)
                return GetCm6LogonDialogResult(instance, cmCredentials.UserId);

            var logonResult = false;

            // Other credential types are rejected with InvalidCredentialException. Past this check
            // the type is known to be silent, so LogonSilent always sets logonResult, and any
            // nonzero return counts as success.
            if (cmCredentials.CmType != CredentialTypes.SilentCmLogon)
            {
                var errorMessage = Resources.SharedCmInt_InitSDK_Credentials_must_be_type_of___0____but_was_type_of___1__;
                throw new System.Security.Authentication.InvalidCredentialException(
                    string.Format(errorMessage, CredentialTypes.SilentCmLogon, cmCredentials.CmType));
            }

            if (cmCredentials.CmType == CredentialTypes.SilentCmLogon)
            {
                var userId = cmCredentials.UserId;
                var password = cmCredentials.Password;
                logonResult = instance.LogonSilent(userId, password) != 0;
            }

            return logonResult;
        }

        private static Boolean RunCm6LogonDialogUsingChromeleon7UserId(ICmInt instance)
        {
            string cm7UserName = LogonData.LoggedOnUser.Name;
            return GetCm6LogonDialogResult(instance, cm7UserName);
        }

        private static Boolean GetCm6LogonDialogResult(ICmInt instance, string userName)
        {
            return instance.Logon(userName) != 0;
        }

        /// <summary>
        /// Drops only the calling thread's object and logon flags. Collecting, waiting for
        /// finalizers and collecting again lets the runtime finalize the dropped COM wrapper before
        /// the method returns. A later use creates the object and logs on again.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void TerminateSDK()
        {
            using (new SDKSideBySideActivationContextScope())
            {
                sm_CmInt = null;
                sm_Initialized = false;
                sm_SuccessfulLogon = false;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        private static class UnsafeNativeMethods
        {
            [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
            private static extern int _controlfp(int IN_New, int IN_Mask);

            public static int GetFpuState()
            {
                return _controlfp(0, 0);
            }
        }
    }
}
