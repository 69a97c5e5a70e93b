/*
 * Covers start-up from the splash screen to the main scene. Each test either waits out the splash
 * (wait 11) or starts with PlayerRun.Login, then checks the printed output, the active scene's
 * build index (1 while still at login, 2 after it) and singletons such as AsteroidManager and
 * StarFieldCreator. Remembered logins live in user.dat in the home directory and are read back
 * between runs on the same home. A test that alters data copies the data folder into the home,
 * points Application.SetPaths at the copy, and restores the previous data path in a finally block,
 * so later tests in the process read the original files.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Jobs J1-J5: splash, login, remember me, loading, sign-up and quit.</summary>
    public class StartTests
    {
        [Fact]
        public void SplashThenLoginLoadsAsteroidsAndStarsAndOpensMainScene()
        {
            // In a locale whose decimal separator is a comma.
            string output = null;
            // The whole run, loading included, happens inside WithCommaDecimals, so the data files
            // are parsed under that culture.
            PlayerRun.WithCommaDecimals(() => output = PlayerRun.Run(PlayerRun.Login, PlayerRun.NewHome()));
            Assert.Contains("LOADASTEROIDS", output);
            Assert.Contains("DONE", output);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            // 220 asteroid objects are expected under the manager.
            Assert.Equal(220, AsteroidManager.Instance.transform.childCount);
            Assert.Equal("Ceres", AsteroidManager.Instance.list[1].name);
            Assert.True(StarFieldCreator.Instance.progress >= 0.99f);
            // Ceres' semi-major axis must land between 2.7 and 2.8, a range a culture-dependent
            // parse of the decimal point would miss.
            Assert.InRange(AsteroidManager.Instance.list[1].SemiMajor, 2.7, 2.8);
        }

        [Fact]
        public void WrongPasswordShowsItsMessageAndStaysOnLogin()
        {
            // wait 11 gets past the splash; the password is wrong for the user demo.
            string output = PlayerRun.Run("wait 11\ntype Canvas/Menus/Login/UserField demo\ntype Canvas/Menus/Login/PassField nope\n"
                + "click Canvas/Menus/Login/LoginButton\nwait 2\nshow Canvas/Message\n", PlayerRun.NewHome());
            Assert.Contains("Canvas/Message = Incorrect <color=red>Username & Password</color>", output);
            // The refusal must come from the server's answer, not from a lookup or connection
            // failure.
            Assert.DoesNotContain("no host", output);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void RejectedStoredTokenGivesWayToTheTypedLoginAndAStarCatalogueEndingInANewlineLoads()
        {
            // DataCopy gives a private data folder that can be edited; dataPath is kept so it can
            // be restored afterwards.
            string home = PlayerRun.NewHome(), data = PlayerRun.DataCopy(home), dataPath = Application.dataPath;
            // The extra newline leaves an empty last line that star loading has to get past.
            File.AppendAllText(Path.Combine(data, "Resources/_DataFiles/Starfield.csv"), "\n");
            // A remembered user whose refresh token the server refuses.
            File.WriteAllText(Path.Combine(home, "user.dat"), "{\"userName\":\"demo\",\"refreshToken\":\"stale\",\"rememberMe\":true}");
            // A new program holds no token yet; the tests run in one process.
            typeof(ApiHandler).GetProperty("RefreshToken", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Application.SetPaths(data, home);
            string output;
            try
            {
                // The quick login with the stored token fails and shows the message; the typed
                // password on the login form then succeeds.
                output = PlayerRun.Run("wait 11\nclick Canvas/Menus/Quick/LoginButton\nwait 2\nshow Canvas/Message\n"
                    + "type Canvas/Menus/Login/PassField spacedata\nclick Canvas/Menus/Login/LoginButton\nwait 9\n", home);
            }
            finally { Application.SetPaths(dataPath, null); }
            Assert.Contains("Canvas/Message = Incorrect <color=red>Username & Password</color>", output);
            Assert.DoesNotContain("no host", output);
            // Split yields one more piece than there are matches, so this asserts exactly one
            // token attempt: the typed login must not try the token again.
            Assert.Equal(1, output.Split("attempting login with token").Length - 1);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.True(StarFieldCreator.Instance.progress >= 0.99f);
        }

        [Fact]
        public void RememberMeOffersQuickLoginWithTheStoredTokenAndForgetMeClearsIt()
        {
            string home = PlayerRun.NewHome();
            // Reuses the Login script with a RememberMe click inserted just before the login
            // button.
            PlayerRun.Run(PlayerRun.Login.Replace("click Canvas/Menus/Login/LoginButton", "click Canvas/Menus/Login/RememberMe\nclick Canvas/Menus/Login/LoginButton"), home);
            string saved = File.ReadAllText(Path.Combine(home, "user.dat"));
            Assert.Contains("\"userName\":\"demo\"", saved);
            Assert.Contains("\"rememberMe\":true", saved);

            // A second run on the same home: the quick panel shows the remembered user and logs in
            // with the token alone.
            string quick = PlayerRun.Run("wait 11\nshow Canvas/Menus\nclick Canvas/Menus/Quick/LoginButton\nwait 9\n", home);
            Assert.Contains("Canvas/Menus/Quick/UserName = demo", quick);
            Assert.Contains("attempting login with token", quick);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);

            // A third run on the same home, stopping at the quick panel to forget the user.
            PlayerRun.Run("wait 11\nclick Canvas/Menus/Quick/ForgetMe\n", home);
            saved = File.ReadAllText(Path.Combine(home, "user.dat"));
            Assert.Contains("\"refreshToken\":\"\"", saved);
            Assert.Contains("\"rememberMe\":false", saved);
        }

        [Fact]
        public void SignUpOpensItsPageEscapeTogglesTheQuitPanelAndQuitEnds()
        {
            // Version is shown before the sign-up click and again after Quit.
            string output = PlayerRun.Run("wait 11\nshow Canvas/Version\nclick Canvas/Menus/Login/SignUp\nkey Escape\nwait 0.2\n"
                + "show Canvas/Quit\nclick Canvas/Quit/QuitPanel/QuitButton\nwait 1\nshow Canvas/Version\n", PlayerRun.NewHome());
            Assert.Contains("Canvas/Version = 1.0.0", output);
            Assert.Contains("OpenURL http://registration.example/account/#/signup", output);
            Assert.True(EngineLoop.QuitRequested);
            // Assert.Single passes only if exactly one piece starts with 1.0.0, so the show after
            // Quit must print nothing.
            Assert.Single(output.Split("Canvas/Version = "), s => s.StartsWith("1.0.0"));
        }
    }
}
