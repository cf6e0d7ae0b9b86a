// Stand-in for the Tokens package (a template tokenizer), used by FenneMex's YSFileStrategy to
// read .ys2 lines. No registry serves it. A template is literal text with {Name} or
// {Name:IsNumeric} placeholders; the literal text must match the input, and each placeholder
// captures the text up to the next literal.
using System.Text;
using System.Text.RegularExpressions;

namespace Tokens;

public class TokenizerOptions
{
    public StringComparison TokenStringComparison { get; set; } = StringComparison.Ordinal;

    public bool TrimTrailingWhiteSpace { get; set; }

    public bool TerminateOnNewline { get; set; }

    public bool TrimLeadingWhitespaceInTokenPreamble { get; set; }
}

public class TokenizeResult
{
    private readonly List<KeyValuePair<string, object>> tokens = [];

    public bool Success { get; internal set; }

    public IReadOnlyList<KeyValuePair<string, object>> Tokens => tokens;

    internal void Add(string name, object value) => tokens.Add(new(name, value));

    /// <summary>The first value captured for the token of this name, or null when none was.</summary>
    public object First(string name) => tokens.FirstOrDefault(t => t.Key == name).Value;
}

public class Tokenizer(TokenizerOptions options)
{
    private static readonly Regex Placeholder = new(@"\{(?<name>\w+)(?::(?<decorator>\w+))?\}");
    private const string Number = @"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?";

    public Tokenizer() : this(new TokenizerOptions()) { }

    public TokenizeResult Tokenize(string template, string input)
    {
        if (options.TerminateOnNewline)
        {
            int end = input.IndexOfAny(['\r', '\n']);
            if (end >= 0) input = input[..end];
        }

        var names = new List<string>();
        var pattern = new StringBuilder("^");
        int position = 0;
        foreach (Match placeholder in Placeholder.Matches(template))
        {
            pattern.Append(Literal(template[position..placeholder.Index]));
            names.Add(placeholder.Groups["name"].Value);
            bool numeric = placeholder.Groups["decorator"].Value.Equals("IsNumeric", StringComparison.OrdinalIgnoreCase);
            bool last = placeholder.Index + placeholder.Length == template.Length;
            pattern.Append($"(?<t{names.Count - 1}>{(numeric ? Number : last ? ".*" : ".+?")})");
            position = placeholder.Index + placeholder.Length;
        }
        pattern.Append(Literal(template[position..]));

        bool ignoreCase = options.TokenStringComparison is StringComparison.OrdinalIgnoreCase
            or StringComparison.CurrentCultureIgnoreCase or StringComparison.InvariantCultureIgnoreCase;
        Match match = Regex.Match(input, pattern.ToString(), ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        var result = new TokenizeResult { Success = match.Success };
        if (!match.Success)
            return result;
        for (int i = 0; i < names.Count; i++)
        {
            string value = match.Groups[$"t{i}"].Value;
            result.Add(names[i], options.TrimTrailingWhiteSpace ? value.TrimEnd() : value);
        }
        return result;
    }

    // Literal text matches as written, with any run of white space matching one or more blanks;
    // leading white space before a token's preamble may be absent when the options allow it, but
    // white space alone still separates two tokens.
    private string Literal(string text)
    {
        var literal = new StringBuilder();
        string trimmed = options.TrimLeadingWhitespaceInTokenPreamble ? text.TrimStart() : text;
        if (trimmed.Length < text.Length)
            literal.Append(trimmed.Length == 0 ? @"\s+" : @"\s*");
        foreach (string part in Regex.Split(trimmed, @"(\s+)"))
            literal.Append(part.Length > 0 && char.IsWhiteSpace(part[0]) ? @"\s+" : Regex.Escape(part));
        return literal.ToString();
    }
}
