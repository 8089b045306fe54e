/*
 * Reads user attributes from the claims on an IPrincipal. Each method works alone: it returns
 * early on a null principal, casts Identity to ClaimsIdentity, and returns the value of the first
 * claim with a fixed type string. A missing principal, a non-claims identity, an absent claim or a
 * thrown exception all give that method's default value. Most methods default to null, the two
 * name methods to "", UserLanguage to "zh-CN" and GetUserType to UserType.Unknown. The only calls
 * between methods are GetOriginalUserId falling back to GetUserId and IsSimulated comparing those
 * two.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using MelsaZo.Models;

/// <summary>
/// 用户信息扩展方法类
/// 提供从IPrincipal获取用户信息的便捷方法
/// </summary>
public static class UserExtensions
{
    /// <summary>
    /// 获取用户ID（从Claims中提取）
    /// </summary>
    /// <param name="principal">IPrincipal对象（可以是ClaimsPrincipal）</param>
    /// <returns>用户ID，如果不存在则返回null</returns>
    public static string GetUserId(this IPrincipal principal)
    {
        // A null principal returns null here instead of throwing on Identity.
        if (principal == null) return null;

        // Any exception from reading Identity or its claims is swallowed and reported as null, so
        // callers cannot tell a failure from a missing claim.
        try
        {
            // Only a ClaimsIdentity is inspected; any other identity type falls through to the
            // final return null.
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取nameidentifier claim（通常存储用户ID）
                var nameIdentifierClaim = claimsIdentity.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier") ??
                                        claimsIdentity.FindFirst("sub"); // OAuth2/OpenID Connect标准
                // The nameidentifier claim takes precedence over sub when both are present; if
                // neither exists, the null-conditional yields null.
                return nameIdentifierClaim?.Value;
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// 获取用户姓名（使用标准的given_name claim）
    /// </summary>
    /// <param name="principal">IPrincipal对象（可以是ClaimsPrincipal）</param>
    /// <returns>用户姓名，如果不存在则返回null</returns>
    public static string GetGivenName(this IPrincipal principal)
    {
        if (principal == null) return null;

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取givenname claim
                var claim = claimsIdentity.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname");
                // FindFirst returns only the first matching claim, so later duplicates of the same
                // type are ignored.
                return claim?.Value;
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// 获取用户姓氏（使用标准的surname claim）
    /// </summary>
    /// <param name="principal">IPrincipal对象（可以是ClaimsPrincipal）</param>
    /// <returns>用户姓氏，如果不存在则返回null</returns>
    public static string GetSurname(this IPrincipal principal)
    {
        if (principal == null) return null;

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取surname claim
                var claim = claimsIdentity.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname");
                return claim?.Value;
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// 获取用户Email（使用标准的email claim）
    /// </summary>
    /// <param name="principal">IPrincipal对象（可以是ClaimsPrincipal）</param>
    /// <returns>用户Email，如果不存在则返回null</returns>
    public static string GetEmail(this IPrincipal principal)
    {
        if (principal == null) return null;

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取email claim
                var claim = claimsIdentity.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress");
                return claim?.Value;
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// 获取用户首选用户名（使用preferred_username claim）
    /// </summary>
    /// <param name="principal">IPrincipal对象（可以是ClaimsPrincipal）</param>
    /// <returns>用户首选用户名，如果不存在则返回null</returns>
    public static string GetPreferredUserName(this IPrincipal principal)
    {
        if (principal == null) return null;

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取preferred_username claim
                var claim = claimsIdentity.FindFirst("preferred_username");
                // The type is the short name matched as written, so a value stored under a longer
                // URI-style type is not found.
                return claim?.Value;
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// 获取用户区域设置（使用locale claim）
    /// </summary>
    /// <param name="principal">IPrincipal对象（可以是ClaimsPrincipal）</param>
    /// <returns>用户区域设置，如果不存在则返回null</returns>
    public static string GetLocale(this IPrincipal principal)
    {
        if (principal == null) return null;

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取locale claim
                var claim = claimsIdentity.FindFirst("locale");
                return claim?.Value;
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// 获取用户语言设置
    /// </summary>
    /// <param name="principal">IPrincipal对象</param>
    /// <returns>用户语言设置，默认返回"zh-CN"</returns>
    public static string UserLanguage(this IPrincipal principal)
    {
        if (principal == null) return "zh-CN";

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取language claim
                var claim = claimsIdentity.Claims.FirstOrDefault(f => f.Type == "http://schemas.sample.example/claims/language");
                // Unlike FindFirst used above, the == comparison in this lambda is case-sensitive,
                // so the claim type must match exactly.
                if (claim != null)
                {
                    // The value is returned unchecked, so an empty claim value returns "" and does
                    // not fall back to the default.
                    return claim.Value;
                }
            }
        }
        catch
        {
            // Errors and missing claims both give the same language default, so the result is
            // never null.
            return "zh-CN";
        }

        return "zh-CN";
    }

    /// <summary>
    /// 获取用户类型
    /// </summary>
    /// <param name="principal">IPrincipal对象</param>
    /// <returns>用户类型，默认返回UserType.Unknown</returns>
    public static UserType GetUserType(this IPrincipal principal)
    {
        if (principal == null) return UserType.Unknown;

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取usertype claim
                var claim = claimsIdentity.Claims.FirstOrDefault(f => f.Type == "http://schemas.sample.example/claims/usertype");
                if (claim != null)
                {
                    // Only the exact string "0" maps to Normal; any other value, such as "1", "00"
                    // or "", maps to Guest. Unknown results only when the claim is absent or
                    // reading it fails.
                    return claim.Value=="0"?UserType.Normal:UserType.Guest;
                }
            }
        }
        catch
        {
            return UserType.Unknown;
        }

        return UserType.Unknown;
    }

    /// <summary>
    /// 获取原始用户ID
    /// </summary>
    /// <param name="principal">IPrincipal对象</param>
    /// <returns>用户ID，如果不存在则返回null</returns>
    public static string GetOriginalUserId(this IPrincipal principal)
    {
        if (principal == null) return null;

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取originaluserid claim
                var claim = claimsIdentity.Claims.FirstOrDefault(f => f.Type == "http://schemas.sample.example/claims/originaluserid");
                if (claim != null)
                {
                    // This returns the explicit original-user value when the claim exists, even if
                    // it equals the current user id.
                    return claim.Value;
                }
            }
        }
        catch
        {
            // On an exception this returns null directly and skips the GetUserId fallback below.
            return null;
        }

        // Without the claim, the result is the current user id, so the two ids compare equal in
        // IsSimulated.
        return GetUserId(principal);
    }

    /// <summary>
    /// Returns true when the original-user id differs from the current user id. With no
    /// originaluserid claim the fallback makes the two equal, so the result is false. With
    /// originaluserid "a" and nameidentifier "b", the result is true. If the originaluserid claim
    /// is present but there is no nameidentifier or sub claim, the comparison is "a" against null
    /// and also yields true.
    /// </summary>
    public static bool IsSimulated(this IPrincipal principal)
    {
        if (principal == null) return false;

        // String != compares values ordinally and is case-sensitive, so "User1" and "user1" count
        // as different.
        return GetOriginalUserId(principal) != GetUserId(principal);
    }

    /// <summary>
    /// 获取用户邮箱
    /// </summary>
    /// <param name="principal">IPrincipal对象</param>
    /// <returns>用户邮箱，如果不存在则返回null</returns>
    public static string GetUserEmail(this IPrincipal principal)
    {
        if (principal == null) return null;

        try
        {
            // This reads the same emailaddress claim type as GetEmail, but through a
            // case-sensitive comparison of the type.
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取email claim
                var claim = claimsIdentity.Claims.FirstOrDefault(f => f.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress");
                if (claim != null)
                {
                    return claim.Value;
                }
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// 获取用户登录Id
    /// </summary>
    /// <param name="principal">IPrincipal对象</param>
    /// <returns>用户名，如果不存在则返回空字符串</returns>
    public static string GetUserName(this IPrincipal principal)
    {
        // This method and GetUserDisplayName default to an empty string, not null, on every
        // fallback path.
        if (principal == null) return "";

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取name claim
                var claim = claimsIdentity.Claims.FirstOrDefault(f => f.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name");
                if (claim != null)
                {
                    // This is the first claim of the name type found in the collection, read
                    // directly rather than through the identity's Name property.
                    return claim.Value;
                }
            }
        }
        catch
        {
            return "";
        }

        return "";
    }

    /// <summary>
    /// 获取用户Display
    /// </summary>
    /// <param name="principal">IPrincipal对象</param>
    /// <returns>用户名，如果不存在则返回空字符串</returns>
    public static string GetUserDisplayName(this IPrincipal principal)
    {
        if (principal == null) return "";

        try
        {
            if (principal.Identity is ClaimsIdentity claimsIdentity)
            {
                // 获取displayname claim
                var claim = claimsIdentity.Claims.FirstOrDefault(f => f.Type == "http://schemas.sample.example/claims/displayname");
                if (claim != null)
                {
                    // There is no fallback to GetUserName or the given-name and surname claims;
                    // without this custom claim the result is "".
                    return claim.Value;
                }
            }
        }
        catch
        {
            return "";
        }

        return "";
    }
}
