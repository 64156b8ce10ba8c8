/*
 * Serializable settings: a CDN address and several external link strings, all empty by default.
 */
using System;

[Serializable]
public class Config
{
    public string cdnAddress = string.Empty;

    public string instagramLink = string.Empty, telegramLink = string.Empty, norbevexMoreGamesLink = string.Empty, rateUsLink = string.Empty, socialShareLink = string.Empty;
}
