/*
 * xUnit tests that fix which claim each UserExtensions method reads from an IPrincipal and what it
 * returns when that claim is absent: null for the id and profile fields, an empty string for the
 * names, "zh-CN" for the language, Unknown for the user type and false for IsSimulated. Principals
 * come from the User helper, built from type/value pairs, and the theory at the end checks that a
 * null principal and one whose identity is not a ClaimsIdentity give those same fallbacks.
 */
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using MelsaZo.Models;
using Xunit;

public class UserExtensionsTests
{
    /// <summary>
    /// Prefix joined with suffixes such as "usertype" to form the custom claim types the methods
    /// are expected to read.
    /// </summary>
    private const string Sample = "http://schemas.sample.example/claims/";

    /// <summary>
    /// The identity gets no authentication type, so it is unauthenticated; the claims are still
    /// expected to be read. With no arguments it has no claims.
    /// </summary>
    private static IPrincipal User(params (string Type, string Value)[] claims)
    {
        return new ClaimsPrincipal(new ClaimsIdentity(claims.Select(c => new Claim(c.Type, c.Value))));
    }

    /// <summary>
    /// 不基于claims的身份
    /// </summary>
    private class PlainIdentity : IIdentity
    {
        public string AuthenticationType => "plain";
        public bool IsAuthenticated => true;
        /// <summary>
        /// A non-empty Name, yet the theory still expects GetUserName to give an empty string.
        /// </summary>
        public string Name => "plain";
    }

    [Fact]
    public void UserIdComesFromNameIdentifierBeforeSub()
    {
        // Both claims present: "42" from NameIdentifier is expected, not "sub-id".
        var user = User((ClaimTypes.NameIdentifier, "42"), ("sub", "sub-id"));

        Assert.Equal("42", user.GetUserId());
    }

    [Fact]
    public void UserIdFallsBackToSub()
    {
        Assert.Equal("sub-id", User(("sub", "sub-id")).GetUserId());
    }

    [Fact]
    public void ProfileFieldsAreReadAndNullWhenMissing()
    {
        var user = User(
            (ClaimTypes.GivenName, "Ada"),
            (ClaimTypes.Surname, "Lovelace"),
            (ClaimTypes.Email, "ada@example.com"),
            ("preferred_username", "ada"),
            ("locale", "en-GB"));

        Assert.Equal("Ada", user.GetGivenName());
        Assert.Equal("Lovelace", user.GetSurname());
        Assert.Equal("ada@example.com", user.GetEmail());
        // GetEmail and GetUserEmail are both expected to return the Email claim.
        Assert.Equal("ada@example.com", user.GetUserEmail());
        Assert.Equal("ada", user.GetPreferredUserName());
        Assert.Equal("en-GB", user.GetLocale());

        var empty = User();
        Assert.Null(empty.GetGivenName());
        Assert.Null(empty.GetSurname());
        Assert.Null(empty.GetEmail());
        Assert.Null(empty.GetUserEmail());
        Assert.Null(empty.GetPreferredUserName());
        Assert.Null(empty.GetLocale());
    }

    [Fact]
    public void NamesAreReadAndEmptyWhenMissing()
    {
        var user = User((ClaimTypes.Name, "ada"), (Sample + "displayname", "Ada L."));

        Assert.Equal("ada", user.GetUserName());
        Assert.Equal("Ada L.", user.GetUserDisplayName());
        // Names fall back to an empty string, unlike the profile fields, which fall back to null.
        Assert.Equal("", User().GetUserName());
        Assert.Equal("", User().GetUserDisplayName());
    }

    [Fact]
    public void LanguageIsReadAndDefaultsToChinese()
    {
        Assert.Equal("en-US", User((Sample + "language", "en-US")).UserLanguage());
        Assert.Equal("zh-CN", User().UserLanguage());
    }

    [Fact]
    public void UserTypeZeroIsNormalAnyOtherIsGuestNoneIsUnknown()
    {
        // "0" gives Normal and "1" gives Guest; with no claim the type is Unknown rather than
        // Normal.
        Assert.Equal(UserType.Normal, User((Sample + "usertype", "0")).GetUserType());
        Assert.Equal(UserType.Guest, User((Sample + "usertype", "1")).GetUserType());
        Assert.Equal(UserType.Unknown, User().GetUserType());
    }

    [Fact]
    public void ImpersonatedUserReportsOriginalIdAndIsSimulated()
    {
        // The acting id is "42" and the originaluserid claim is "7"; the original id wins and
        // marks the user as simulated.
        var user = User((ClaimTypes.NameIdentifier, "42"), (Sample + "originaluserid", "7"));

        Assert.Equal("7", user.GetOriginalUserId());
        Assert.True(user.IsSimulated());
    }

    [Fact]
    public void UserWithoutOriginalIdIsItsOwnOriginalAndNotSimulated()
    {
        var user = User((ClaimTypes.NameIdentifier, "42"));

        // Without originaluserid, the NameIdentifier value "42" is reported as the original id.
        Assert.Equal("42", user.GetOriginalUserId());
        Assert.False(user.IsSimulated());
    }

    public static TheoryData<IPrincipal> UsersWithoutClaims => new TheoryData<IPrincipal>
    {
        null,
        new GenericPrincipal(new PlainIdentity(), null),
    };

    [Theory]
    [MemberData(nameof(UsersWithoutClaims))]
    public void NullPrincipalOrIdentityNotBasedOnClaimsGivesEachFallback(IPrincipal user)
    {
        Assert.Null(user.GetUserId());
        Assert.Null(user.GetGivenName());
        Assert.Null(user.GetSurname());
        Assert.Null(user.GetEmail());
        Assert.Null(user.GetUserEmail());
        Assert.Null(user.GetPreferredUserName());
        Assert.Null(user.GetLocale());
        Assert.Equal("", user.GetUserName());
        Assert.Equal("", user.GetUserDisplayName());
        Assert.Equal("zh-CN", user.UserLanguage());
        Assert.Equal(UserType.Unknown, user.GetUserType());
        Assert.Null(user.GetOriginalUserId());
        Assert.False(user.IsSimulated());
    }
}
