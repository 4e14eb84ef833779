/*
 * Season helpers. GetNext and GetPrev step through the three seasons cyclically by their integer
 * values. Localize turns seasons and quarters into localized text and throws for unknown values.
 * SeasonalEffect is a plain holder of a name and a type, with a parameterless constructor.
 */
using System;
using Rendania.Model;
using Rendania.Services;

namespace Rendania.Model
{
  public class SeasonalEffect
  {
    public string name;
    public SeasonEffectType type;

    public SeasonalEffect() { }

    public SeasonalEffect(string name, SeasonEffectType type)
    {
      this.name = name;
      this.type = type;
    }
  }

  public static class SeasonExtensions
  {
    public static Season GetNext(this Season s)
    {
      // Treats seasons as numbered 0 to 2. For example, 2 + 1 = 3, and 3 % 3 wraps back to 0.
      int next = ((int)s + 1) % 3;
      return (Season)next;
    }

    public static Season GetPrev(this Season s)
    {
      // Going back from 0 gives -1, and Mod maps that to 2, the last season.
      int prev = Mod((int)s - 1, 3);
      return (Season)prev;
    }

    /// <summary>
    /// C# % keeps the sign of x, so -1 % 3 is -1. Adding m and taking % again gives 2, while
    /// already positive results are unchanged.
    /// </summary>
    static int Mod(int x, int m) => (x % m + m) % m;
  }

  public static class SeasonTranslationsHelper
  {
    public static string Localize(this Season s) => s switch
    {
      Season.Drizzle => TextsGatekeeper.GetText(Texts.Drizzle),
      Season.Clearance => TextsGatekeeper.GetText(Texts.Clearance),
      Season.Storm => TextsGatekeeper.GetText(Texts.Storm),
      _ => throw new NotImplementedException(s.ToString())
    };

    public static string Localize(this SeasonQuarter q) => q switch
    {
      SeasonQuarter.First => TextsGatekeeper.GetText(Texts.Quarter1),
      SeasonQuarter.Second => TextsGatekeeper.GetText(Texts.Quarter2),
      SeasonQuarter.Third => TextsGatekeeper.GetText(Texts.Quarter3),
      SeasonQuarter.Fourth => TextsGatekeeper.GetText(Texts.Quarter4),
      _ => throw new NotImplementedException(q.ToString())
    };
  }
}
