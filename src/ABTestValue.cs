/*
 * A closed set of three A/B test values: the private constructor keeps these the only instances,
 * so they can be compared by reference. FromString maps a string to one of them by exact match, or
 * gives null.
 */
using System.Linq;

public sealed class ABTestValue
{
    public static readonly ABTestValue Default = new ABTestValue("default");
    public static readonly ABTestValue A = new ABTestValue("a");
    public static readonly ABTestValue B = new ABTestValue("b");

    public string Value { get; private set; }

    private ABTestValue(string value)
    {
        Value = value;
    }

    /// <summary>
    /// The instance of that value, or null.
    /// </summary>
    public static ABTestValue FromString(string value)
    {
        return new[] { Default, A, B }.FirstOrDefault(abTestValue => abTestValue.Value == value);
    }
}
