/*
 * Supplies the identity the resolver runs under, as a username.
 */
namespace Peldera.SourceResolver.Infrastructure.UserContextConfiguration;

public interface IUserContextProvider
{
    IUserContext GetUserContext();
}

public interface IUserContext
{
    string Username { get; }
}
