/*
 * Static pools of given names split by sex: 30 male and 29 female entries with accented
 * characters, where a few names appear in both lists.
 */
namespace Rendania.Characters.Villagers
{
  public static class VillagersNames
  {
    /// <summary>
    /// readonly fixes only the array reference; its elements can still be assigned.
    /// </summary>
    public static readonly string[] MaleNames = new string[]
    {
      "Goldnere",
      "Héoláf",
      "Gléogar",
      "Wídcanstan",
      "Fastwine",
      "Guthca",
      "Fréamer",
      "Herefara",
      "Éorcanstan",
      "Guthred",
      "Wíddis",
      "Derelith",
      "Heruryth",
      "Déorwell",
      "Guthrid",
      "Maetwen",
      "Éadwyn",
      "Garhild",
      "Eawyn",
      "Théoburh",
      "Gamdor",
      "Altor",
      "Fréabeam",
      "Éadca",
      "Théoblod",
      "Erkenred",
      "Déorbrand",
      "Grimbold",
      "Goldwine",
      "Dúnhere"
    };

    public static readonly string[] FemaleNames = new string[]
    {
      "Léogyth",
      "Aldhild",
      "Herelid",
      "Leofnild",
      "Éadwen",
      "Dúnlith",
      "Théodhild",
      "Waerrid",
      "Baldwell",
      "Éadwara",
      "Ceoldis",
      "Garhild",
      "Frumhild",
      "Héowine",
      "Baldwyn",
      "Leofwyn",
      "Gléorith",
      "Ealith",
      "Déorrid",
      "Guthrid",
      "Éadhild",
      "Théoddis",
      "Maerith",
      "Déorryth",
      "Dúnwyn",
      "Holdrith",
      "Théohild",
      "Eódoina",
      "Folclida"
    };
  }
}
