public enum PermissionStatus
{
    Undetermined,
    Granted,
    Denied
}
