namespace GARVIRIO.Models.User
{
}
