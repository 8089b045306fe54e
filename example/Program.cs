/*
 * Builds a principal from command-line claims and prints what each UserExtensions method returns
 * for it, so the claim-reading rules can be tried by hand. Each argument must contain "=": Split
 * with a limit of 2 keeps later "=" in the value, so "a=b=c" gives type "a" and value "b=c", while
 * an argument with no "=" gives a one-element array and reading pair[1] throws. The Select is lazy
 * and runs when ClaimsIdentity enumerates it.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

// 用法：dotnet run --project example -- TYPE=VALUE ...
// 每个参数是一个claim，TYPE为完整的claim类型，在第一个“=”处分开
var claims = args.Select(arg => arg.Split('=', 2)).Select(pair => new Claim(pair[0], pair[1]));
// Typed as IPrincipal, the same type the tests pass to these methods.
IPrincipal principal = new ClaimsPrincipal(new ClaimsIdentity(claims));

// Values are held as object so that string, UserType and bool results fit one array.
var results = new (string Name, object Value)[]
{
    (nameof(UserExtensions.GetUserId), principal.GetUserId()),
    (nameof(UserExtensions.GetGivenName), principal.GetGivenName()),
    (nameof(UserExtensions.GetSurname), principal.GetSurname()),
    (nameof(UserExtensions.GetEmail), principal.GetEmail()),
    (nameof(UserExtensions.GetUserEmail), principal.GetUserEmail()),
    (nameof(UserExtensions.GetPreferredUserName), principal.GetPreferredUserName()),
    (nameof(UserExtensions.GetLocale), principal.GetLocale()),
    (nameof(UserExtensions.GetUserName), principal.GetUserName()),
    (nameof(UserExtensions.GetUserDisplayName), principal.GetUserDisplayName()),
    (nameof(UserExtensions.UserLanguage), principal.UserLanguage()),
    (nameof(UserExtensions.GetUserType), principal.GetUserType()),
    (nameof(UserExtensions.GetOriginalUserId), principal.GetOriginalUserId()),
    (nameof(UserExtensions.IsSimulated), principal.IsSimulated()),
};

// 字符串加引号，null原样显示为null，以便区分null和空字符串
foreach (var (name, value) in results)
{
    // Non-string values go through ToString, so a UserType prints its member name and a bool
    // prints True or False.
    Console.WriteLine($"{name}: {(value is string text ? $"\"{text}\"" : value ?? "null")}");
}
