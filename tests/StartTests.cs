/*
 * Boots the game from Launch to Home and checks the controller, the order of scene loads and a
 * positive balance. It then checks that a second launch on the same save is not treated as a first
 * launch, that the back key on Home opens and closes the quit prompt, and that each Home button
 * opens the dialog its row names.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The start: boot to Home, a later launch on the same save, and the back key on Home.
public class StartTests : GameTest
{
    [Fact]
    public void BootReachesHomeWithItsController()
    {
        Boot();
        Assert.IsType<HomeController>(ScenesController.Instance.GetSceneController());
        // The log records every scene load, so exactly Launch then Home means nothing was loaded
        // twice.
        Assert.Equal(new[] { "scene Launch", "scene Home" }, GameHost.Log.Where(l => l.StartsWith("scene")));
        Assert.True(CurrencyController.GetBalance() > 0);
        AssertNoErrors();
    }

    [Fact]
    public void SecondBootOnTheSameSaveIsNotAFirstLaunch()
    {
        Boot();
        // After the first boot the save counts as a first launch. Booting again on the same save
        // ends that and leaves the balance unchanged, so no first-launch grant is added again.
        Assert.True(UserStrategy.IsFirstLaunch());
        int balance = CurrencyController.GetBalance();
        Boot();
        Assert.False(UserStrategy.IsFirstLaunch());
        Assert.Equal(balance, CurrencyController.GetBalance());
    }

    [Fact]
    public void BackOnHomeOpensTheQuitPromptAndBackAgainClosesIt()
    {
        Boot();
        Back();
        Assert.IsType<QuitDialog>(CurrentDialog);
        Assert.Contains("dialog PromptQuit", GameHost.Log);
        Back();
        // The run lets the closing animation finish before CurrentDialog clears. A second back
        // closes the prompt without requesting quit.
        Run(1f);
        Assert.True(CurrentDialog == null);
        Assert.False(Application.quitRequested);
    }
}

public class HomeTests : GameTest
{
    /// <summary>
    /// Each row pairs a child of Home with the dialog type it should open; half a second is enough
    /// for the dialog to come up.
    /// </summary>
    [Theory]
    [InlineData("MoreButton", Dialog.DialogType.MoreGameModesDialog)]
    [InlineData("SettingsButton", Dialog.DialogType.Setting)]
    [InlineData("WordCollectButton", Dialog.DialogType.WordCollectionDialog)]
    [InlineData("ShopButton", Dialog.DialogType.Shop)]
    [InlineData("VipEntry", Dialog.DialogType.VIPDialog)]
    public void HomeButtonsOpenWhatTheyName(string button, Dialog.DialogType dialog)
    {
        Boot();
        Tap("Home/" + button);
        Run(0.5f);
        Assert.Equal(dialog, CurrentDialog.dialogType);
        AssertNoErrors();
    }
}
