// Stand-in for the Enterprise Library exception handling block
// (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling), which no package registry serves. It
// holds the one call the server makes: every policy logs the exception, under the policy's name,
// to the standard error stream (the web server's log), and recommends no rethrow.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            Console.Error.WriteLine("{0:u} [{1}] {2}", DateTime.Now, policyName, exceptionToHandle);
            return false;
        }
    }
}
