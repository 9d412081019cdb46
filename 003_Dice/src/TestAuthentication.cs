/*
 * Gives every test in a run one shared account and logs the client into it. The static constructor
 * builds a single instance with an email made of "ut", the 32 hex digits of
 * Guid.NewGuid().ToString("N") and "@example.com", plus a fixed password, and the static
 * LoginAsUnitTester forwards those to the instance method. That method waits for the services,
 * does nothing if that email is already logged in, and otherwise tries to create the account,
 * falling back to a plain login on EmailInUse; success records the user id read through
 * DefaultUserId. RoundTrip copies a value through protobuf-net serialization.
 */
using System;
using System.Collections;
using System.IO;
using Dice.Client;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class TestAuthentication
{
	public int UserId { get; private set; }
	
    private string _testAccountEmail;
    private string _testAccountPassword;

    static TestAuthentication()
    {
        if (_instance == null)
        {
            _instance = new TestAuthentication();
            _instance._testAccountEmail = "ut" + Guid.NewGuid().ToString("N") + "@example.com";
            _instance._testAccountPassword = "unittester";
        }
    }

    private static TestAuthentication _instance;

    /// <summary>
    /// UserId stays 0 until an account creation or login succeeds.
    /// </summary>
    public static int DefaultUserId => _instance == null ? 0 : _instance.UserId;

    public static IEnumerator LoginAsUnitTester()
    {
        yield return _instance.LoginAsUnitTester(_instance._testAccountEmail, _instance._testAccountPassword);
    }

    public IEnumerator LoginAsUnitTester(string accountEmail, string accountPassword)
    {
        _testAccountEmail = accountEmail;
        _testAccountPassword = accountPassword;
        
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized);

        var userService = CommonServiceFactory.GetService<UserService>();
        if (!userService.IsLoggedIn || userService.User.Email != _testAccountEmail)
        {
            // Logs out and deletes every file directly under the persistent data path;
            // Directory.GetFiles lists only the top level, so subdirectories are left in place.
            userService.Logout();

            var files = Directory.GetFiles(IOUtility.PersistentDataPath);
            foreach (var file in files)
            {
                File.Delete(file);
            }

            var isRequesting = true;
            // Creation is tried first; an EmailInUse error means the account already exists and
            // leads to a login with the same credentials.
            userService.Create(_testAccountEmail, _testAccountPassword, error =>
            {
                if (error != null)
                {
                    if (error.ErrorCode == Errors.Users.EmailInUse.ErrorCode)
                    {
                        userService.Login(_testAccountEmail, _testAccountPassword, loginError =>
                        {
                            if (loginError != null)
                                IntegrationTest.Fail("Failed to login: " + loginError);
                            else
                            {
	                            CommonServiceFactory.GetService<AuthenticationManager>().HasCompletedLogin = true;
	                            UserId = userService.User.Id;
                                isRequesting = false;
                            }
                        });
                    }
                    else
                        IntegrationTest.Fail("Failed to login: " + error);
                }
                else
                {
	                CommonServiceFactory.GetService<AuthenticationManager>().HasCompletedLogin = true;
	                UserId = userService.User.Id;
                    isRequesting = false;
                }
            });
            // Only the two success paths clear isRequesting; after IntegrationTest.Fail the flag
            // stays true.
            yield return new WaitWhile(() => isRequesting);
        }
    }

    /// <summary>
    /// Serializes original with the given TypeModel into a byte array, then deserializes a new T
    /// from those bytes; passing null as the existing value makes the model build a fresh object,
    /// so the result holds only what the model serializes.
    /// </summary>
    public static T RoundTrip<T>(ProtoBuf.Meta.TypeModel model, T original)
    {
        byte[] data = null;
        using (var ms = new MemoryStream())
        {
            model.Serialize(ms, original);
            data = ms.ToArray();
        }

        var result = default(T);
        using (var ms = new MemoryStream(data))
            result = (T) model.Deserialize(ms, null, typeof(T));

        return result;
    }
}
