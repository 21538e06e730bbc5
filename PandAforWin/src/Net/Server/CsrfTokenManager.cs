/*
 * Issues random CSRF tokens that stay valid for a limited time and checks submitted values against
 * the tokens still alive. Each token is its own one-shot timer, kept in a shared list. When the
 * timer elapses, the token removes itself from the list and is disposed. Validate only looks the
 * value up, so a token passes any number of checks until it expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using PandA.Net.HtmlBuilders;
using PandA.Utils;

namespace PandA.Net.Server
{
    static class CsrfTokenManager
    {
        internal const int EXPIRATION_TIME_MINUTES = 30;
        private static readonly List<Token> validValues = new List<Token>();
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        private sealed class Token : Timer
        {
            internal string Id { get; }
            internal Token(string id)
            {
                this.Id = id;
            }

            internal void Expire()
            {
                validValues.Remove(this);
                this.Dispose();
            }
        }

        internal static string GetToken() => GetToken(EXPIRATION_TIME_MINUTES);

        internal static string GetToken(int expirationMinutes)
        {
            // 32 random bytes become 64 uppercase hex characters once BitConverter's dashes are
            // removed.
            byte[] data = new byte[4 * 8];
            random.GetBytes(data);
            string value = BitConverter.ToString(data).Replace("-", "");

            // The default of 30 minutes gives an interval of 1,800,000 ms; AutoReset false makes
            // the timer fire only once.
            var token = new Token(value)
            {
                Interval = expirationMinutes * 60 * 1000, // msec
                AutoReset = false
            };
            token.Elapsed += Expire;
            validValues.Add(token);
            token.Start();

            return value;
        }

        private static void Expire(object sender, ElapsedEventArgs e)
        {
            (sender as Token)?.Expire();
        }

        internal static bool Validate(string id)
        {
            return validValues.Where(token => token.Id == id)
                .FirstOrDefault() != null;
        }
    }
}
