/* Stand-in for the Windows service control manager's SetServiceStatus (advapi32.dll), which
 * the service calls from OnStop. Under mono-service there is no service control manager: the
 * call only reports success. Built as libadvapi32.so beside TeldaNor.exe. */
int SetServiceStatus(void *handle, void *serviceStatus)
{
    (void)handle;
    (void)serviceStatus;
    return 1;
}
