/*
 * Gets an access token for the identity server and keeps it in the user settings. A caller awaits
 * AuthenticationRequiredAsync, which keeps a stored token that is still valid for more than five
 * minutes. Otherwise it first tries the refresh-token grant. If there is no refresh token, or the
 * refresh fails, it falls back to the device flow. The device flow requests a user code, opens the
 * verification page in a browser and shows a modal progress form on the UI thread while it polls
 * the token endpoint. Every new result is written back to Settings.Default, and the one HttpClient
 * is shared by all requests until Dispose.
 */
using Ixriren.HumanResources.GotoPayroll.Entities;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Ixriren.HumanResources.GotoPayroll.Auth
{
    internal class Authentication : IDisposable
    {
        /// <summary>
        /// Used as the owner of the progress dialog and cast to Form to marshal onto the UI thread,
        /// so it must be a Form.
        /// </summary>
        private IWin32Window ParentWindow { get; }
        /// <summary>
        /// Dispose sets Client to null, after which HTTP calls cannot be made.
        /// </summary>
        private HttpClient? Client { get; set; }
        /// <summary>
        /// Loaded from the settings at construction, then replaced and saved after every refresh or
        /// device login, including when the new value is null.
        /// </summary>
        internal TokenResponse? Token { get; set; }

        public Authentication(IWin32Window parentWindow)
        {
            Client = new HttpClient();
            ParentWindow = parentWindow;
            Token = Settings.Default.Token;
        }

        public async Task AuthenticationRequiredAsync()
        {
            // The argument true lets a missing or expired token start the interactive device flow,
            // so an AccessException here means the user did not complete sign-in.
            if (!await IsAuthenticatedAsync(true))
                throw new AccessException();
        }

        async Task<bool> IsAuthenticatedAsync(bool attemptToAuthenticate = false)
        {
            // The five-minute margin keeps a token that is about to expire from being used; with
            // ValidUntil at 10:04 and the time now 10:00, 10:04 is not after 10:05, so a refresh
            // is attempted.
            if (Token != null && Token.ValidUntil > DateTime.Now.AddMinutes(5))
                return true;

            if (Token != null && !string.IsNullOrWhiteSpace(Token.RefreshToken))
                try
                {
                    // DoRefreshToken reads Token.RefreshToken, which the check above guarantees is
                    // present.
                    Token = await DoRefreshToken(Client);

                    Settings.Default.Token = Token;
                    Settings.Default.Save();
                    return Token != null;
                }
                catch (Exception)
                {
                    // Any exception from the refresh, whether a network error or a rejected
                    // refresh token, forces the device flow even if the caller passed false.
                    attemptToAuthenticate = true;
                }

            if (attemptToAuthenticate)
            {
                // Exceptions from the device authorization request are not caught here and reach
                // the caller.
                Token = await DoAuthenticateAsync();

                Settings.Default.Token = Token;
                Settings.Default.Save();
                return Token != null;
            }

            return false;
        }

        private async Task<TokenResponse?> DoRefreshToken(HttpClient client)
        {
            Uri endpointUri = new Uri(new Uri(AppConfiguration.Environment.IdentityServerBaseAddress), "/connect/token");
            ConsoleHelper.WriteInformation($"Refreshing authorization: {endpointUri}");
            ConsoleHelper.WriteInformation($"client_id: {AppConfiguration.Environment.ClientID}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, endpointUri)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>()
                {
                ["client_id"] = AppConfiguration.Environment.ClientID,
                    ["grant_type"] = "refresh_token",
                    ["client_secret"] = AppConfiguration.Environment.ClientSecret,
                    ["refresh_token"] = Token.RefreshToken,
                })
            };

            var response = await client.SendAsync(requestMessage);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<TokenResponse>(await response.Content.ReadAsStringAsync());
            }
            // A failed reply goes to the helper first; if that does not throw,
            // EnsureSuccessStatusCode throws, and the caller's catch turns this into a device
            // login.
            Helpers.RequestException.HandleRequestException(response);
            response.EnsureSuccessStatusCode();
            return null;
        }

        private async Task<TokenResponse?> DoAuthenticateAsync()
        {
            var authResponse = await RequestDeviceAuthorizationAsync(Client);

            TokenResponse? retVal = null;
            // Invoke runs the lambda on the form's thread and blocks until the dialog closes;
            // retVal is captured by the closure and set by the Shown handler.
            retVal = (TokenResponse?)((Form)ParentWindow).Invoke((Func<TokenResponse?>)(() =>
            {
                using (var authForm = new AuthenticateProgress(authResponse.UserCode))
                {
                    CancellationTokenSource cts = new CancellationTokenSource();
                    // Polling starts only once the dialog is visible, so the modal loop keeps
                    // pumping messages while the awaits run; setting DialogResult closes the
                    // dialog.
                    authForm.Shown += async (sender, e) =>
                    {
                        try
                        {
                            retVal = await RequestAccessTokenAsync(Client, authResponse, cts.Token);
                            authForm.DialogResult = retVal != null ? DialogResult.OK : DialogResult.Cancel;
                        }
                        catch (AccessException ex)
                        {
                            // An AccessException means the server refused or ended the grant; it
                            // closes the dialog as No rather than Abort so the two cases stay
                            // distinct.
                            authForm.DialogResult = DialogResult.No;
                            ConsoleHelper.WriteError(ex.ToString());
                        }
                        catch (Exception ex)
                        {
                            authForm.DialogResult = DialogResult.Abort;
                            ConsoleHelper.WriteError(ex.ToString());
                        }
                    };

                    // Any close other than OK, including the user dismissing the form, cancels the
                    // token so the polling loop stops.
                    if (authForm.ShowDialog(ParentWindow) != DialogResult.OK)
                        cts.Cancel();
                }
                return retVal;
            }));
            return retVal;
        }

        private async Task<DeviceAuthorizationResponse?> RequestDeviceAuthorizationAsync(HttpClient client)
        {
            Uri endpointUri = new Uri(new Uri(AppConfiguration.Environment.IdentityServerBaseAddress), "/connect/deviceauthorization");
            ConsoleHelper.WriteInformation($"Requesting authorization: {endpointUri}");
            ConsoleHelper.WriteInformation($"client_id: {AppConfiguration.Environment.ClientID}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, endpointUri)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>()
                {
                    ["client_id"] = AppConfiguration.Environment.ClientID,
                    ["client_secret"] = AppConfiguration.Environment.ClientSecret
                })
            };

            var response = await client.SendAsync(requestMessage);
            if (response.IsSuccessStatusCode)
            {
                var authDetails = JsonConvert.DeserializeObject<DeviceAuthorizationResponse>(await response.Content.ReadAsStringAsync());
                try
                {
                    // VerificationUriComplete carries the user code, so the user need not type it
                    // in; shell execute hands the URL to the default browser.
                    Process.Start(
                        new ProcessStartInfo(authDetails!.VerificationUriComplete) { UseShellExecute = true }
                    );
                }
                // Mono's shell execute cannot hand a URL on under Linux; xdg-open does.
                catch (System.ComponentModel.Win32Exception) when (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // The URL is quoted so characters such as & in the query reach xdg-open as one
                    // argument.
                    Process.Start("xdg-open", $"\"{authDetails.VerificationUriComplete}\"");
                }
                 return authDetails;
            }

            Helpers.RequestException.HandleRequestException(response);
            response.EnsureSuccessStatusCode();
            return null;
        }

        private async Task<TokenResponse?> RequestAccessTokenAsync(HttpClient client, DeviceAuthorizationResponse authResponse, CancellationToken cancellationToken)
        {
            Uri identityServerUri = new Uri(AppConfiguration.Environment.IdentityServerBaseAddress);
            Uri tokenEndpointUri = new Uri(identityServerUri, "/connect/token");
            ConsoleHelper.WriteInformation($"Requesting access token: {tokenEndpointUri}");
            ConsoleHelper.WriteInformation($"device_code: {authResponse.DeviceCode}");

            // The server's interval is used, and each "slow_down" reply lengthens it by five
            // seconds, as the device flow asks.
            int pollingDelay = authResponse.Interval;
            // Cancellation is checked only at the top of each pass, so a cancel takes effect after
            // the current wait and request finish.
            while (!cancellationToken.IsCancellationRequested)
            {
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, tokenEndpointUri)
                {
                    Content = new FormUrlEncodedContent(new Dictionary<string, string>()
                    {
                        ["grant_type"] = "urn:ietf:params:oauth:grant-type:device_code",
                        ["device_code"] = authResponse.DeviceCode,
                        ["client_id"] = AppConfiguration.Environment.ClientID,
                        ["client_secret"] = AppConfiguration.Environment.ClientSecret
                    })
                };

                var response = await client.SendAsync(requestMessage);
                // The body is read before the status is checked because error replies carry the
                // error code that decides whether to keep polling.
                var responseBody = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<TokenResponse>(responseBody);
                }
                else
                {
                    var errorResponse = JsonConvert.DeserializeObject<TokenErrorResponse>(responseBody);

                    if (errorResponse!.Error.Equals("authorization_pending") ||
                        errorResponse!.Error.Equals("slow_down"))
                    {
                        ConsoleHelper.WriteInformation($"{errorResponse.Error}. Waiting...");
                        // With an interval of 5, the first slow_down waits 10 seconds and a second
                        // waits 15; authorization_pending keeps the current delay.
                        if (errorResponse.Error.Equals("slow_down")) pollingDelay += 5;
                        await Task.Delay(TimeSpan.FromSeconds(pollingDelay));
                        continue;
                    }
                    else
                    {
                        ConsoleHelper.WriteError(responseBody);
                        // Any other error code ends polling; the Shown handler turns this
                        // exception into DialogResult.No.
                        throw new AccessException($"Não foi possível obter autorização  ({errorResponse.Error}).");
                    }
                }
            }
            // Reached only after cancellation, which DoAuthenticateAsync reports as a null token.
            return null;
        }

        public void Dispose()
        {
            Client?.Dispose();
            // Clearing the reference makes later requests fail instead of using a disposed client.
            Client = null;
        }
    }
}
