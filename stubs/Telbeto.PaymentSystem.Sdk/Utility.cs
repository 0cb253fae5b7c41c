/*
 * Stand-in for the payment SDK's utilities, which no registry serves: the self-submitting HTML
 * form of a redirection payment and query-string building.
 */
using System.Text;

namespace Telbeto.PaymentSystem.Sdk.Utility;

/// <summary>
/// Builds an HTML form that submits itself when loaded.
/// </summary>
public class FormBuilder
{
    private readonly string _action;
    private readonly string _method;
    private readonly List<KeyValuePair<string, string>> _inputs = [];

    /// <summary>
    /// Starts a form that sends to <paramref name="action"/> with <paramref name="method"/>.
    /// </summary>
    public FormBuilder(string action, string method)
    {
        _action = action;
        _method = method;
    }

    /// <summary>
    /// Adds the inputs (name, value) as hidden fields of the form.
    /// </summary>
    public void AddInputs(IEnumerable<KeyValuePair<string, string>> inputs) => _inputs.AddRange(inputs);

    /// <summary>
    /// Returns the page that holds the form.
    /// </summary>
    public string Build()
    {
        var html = new StringBuilder();
        html.Append("<html><body onload=\"document.forms[0].submit()\">");
        html.Append($"<form action=\"{Encode(_action)}\" method=\"{Encode(_method)}\">");
        foreach (var input in _inputs)
        {
            html.Append($"<input type=\"hidden\" name=\"{Encode(input.Key)}\" value=\"{Encode(input.Value)}\">");
        }
        html.Append("</form></body></html>");
        return html.ToString();
    }

    private static string Encode(string text) => System.Net.WebUtility.HtmlEncode(text);
}

/// <summary>
/// Extensions on <see cref="Uri"/>.
/// </summary>
public static class UriExtensions
{
    /// <summary>
    /// Returns <paramref name="uri"/> with the pair escaped and appended to its query.
    /// </summary>
    public static Uri AddQuery(this Uri uri, string name, string value)
    {
        var builder = new UriBuilder(uri);
        var pair = $"{Uri.EscapeDataString(name)}={Uri.EscapeDataString(value)}";
        builder.Query = builder.Query.Length > 1 ? $"{builder.Query[1..]}&{pair}" : pair;
        return builder.Uri;
    }
}
