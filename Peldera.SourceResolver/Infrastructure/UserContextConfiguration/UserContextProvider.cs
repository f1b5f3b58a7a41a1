namespace Peldera.SourceResolver.Infrastructure.UserContextConfiguration;

/// <summary>
/// The user the resolver runs as: the operating system's user.
/// </summary>
public sealed class UserContextProvider : IUserContextProvider
{
    public IUserContext GetUserContext() => new UserContext(Environment.UserName);

    private sealed class UserContext : IUserContext
    {
        public string Username { get; }

        public UserContext(string username)
        {
            Username = username;
        }
    }
}
