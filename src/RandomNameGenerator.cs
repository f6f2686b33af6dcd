// Makes a random two-word player name (an adjective then a noun), e.g. "GloomyRaven".
using UnityEngine;

public static class RandomNameGenerator
{

    // Adjectives are 4..7 letters and nouns 3..7 letters, so every name is 7..14 letters.
    static readonly string[] adjectives =
    {
        "Dark", "Grim", "Pale", "Cold", "Wild", "Rotten", "Silent", "Hungry", "Creepy", "Ghostly",
        "Gloomy", "Lonely", "Rusty", "Misty", "Brave", "Swift", "Lucky", "Crazy", "Sneaky", "Sleepy",
    };

    static readonly string[] nouns =
    {
        "Ghost", "Zombie", "Ghoul", "Bat", "Raven", "Skull", "Crypt", "Wolf", "Spider", "Mummy",
        "Reaper", "Goblin", "Witch", "Pumpkin", "Phantom", "Hunter", "Walker", "Owl", "Vampire", "Specter",
    };

    /// <summary>
    /// An adjective and a noun joined without a space. Picks use UnityEngine.Random, so a seeded
    /// Random gives the same names.
    /// </summary>
    public static string Generate2WordName()
    {
        string adjective = adjectives[Random.Range(0, adjectives.Length)];
        string noun = nouns[Random.Range(0, nouns.Length)];
        return adjective + noun;
    }
}
