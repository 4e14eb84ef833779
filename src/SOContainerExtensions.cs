using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rendania;

public static class SOContainerExtensions
{
    public static IEnumerable<string> SelectNames<T>(this IEnumerable<T> source) where T : SO
    {
        return source.Select(s => s.Name);
    }

    /// <summary>
    /// Joins the items that pass conditionMethod (all of them when it is null) with ", ". included
    /// counts only the included items. Example: a,b,c with b excluded gives "a, c.".
    /// </summary>
    public static string ToCommaSeparatedList<T>(this IList<T> list, bool endWithPeriod, 
        System.Func<T, string> stringifyMethod, System.Func<T, bool> conditionMethod = null)
    {
        var sb = new StringBuilder();
        for (int i = 0, included = 0; i < list.Count; i++)
        {
            if (conditionMethod == null || conditionMethod.Invoke(list[i]))
            {
                if (++included > 1)
                    sb.Append(", ");

                sb.Append(stringifyMethod.Invoke(list[i]));
            }
        }

        // The period is appended even when no item matched.
        if (endWithPeriod)
            sb.Append('.');

        return sb.ToString();
    }
}
