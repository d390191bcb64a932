/*
 * Declares the platform hooks the Play Games client uses: building a platform configuration,
 * creating a token client for a player, and fetching player stats through a status callback.
 * TokenClient gives email and tokens, some synchronously and some through callbacks.
 */
namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;

    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient(string playerId, bool reset);

        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
    }

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

    internal interface TokenClient
    {
        string GetEmail();

        void GetEmail(Action<CommonStatusCodes, string> callback);

        string GetAccessToken();

        void GetIdToken(string serverClientId, Action<string> idTokenCallback);

        void SetRationale(string rationale);
    }
}
