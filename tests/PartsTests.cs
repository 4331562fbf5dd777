/*
 * Calls single parts of the game directly: the sound manager's music, effect pool and fades, the
 * encrypted PlayerPrefs wrapper, a shop button and a recommend cell wired by hand with
 * Program.Set, and small helpers for config URLs, Unix time, colours, enums and logging. The UI
 * parts are built on inactive objects, their private fields are set, and only then are they
 * activated, after which the placeholder texts must be gone. The recommend cell test routes an
 * icon host to a LocalServer through UNITY_HOST_MAP.
 */
using System;
using System.Linq;
using System.Text;
using Belravio;
using Main.Common;
using Main.Game;
using OneLine.Shop;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sound, encrypted prefs, shop buttons, the recommend cell and the helpers, called as their callers do.
/// </summary>
public class PartsTests : GameTest
{
    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
        base.Dispose();
    }

    [Fact]
    public void SoundPlaysTheWorldBgmOncePoolsEightEffectsAndFades()
    {
        // World 1 plays its own music, GameBgm1, looped.
        Play(1, 0, 0);
        Assert.True(Logged("sound: GameBgm1 (volume 1, loop)"));
        var sound = SoundManager.Instance;
        log.Clear();
        // Asking again for the music already playing logs nothing, so it is not restarted.
        sound.PlayBGM(SoundManager.BGMType.Game, 1);
        Host.Run(0.2f);
        Assert.Empty(log);
        // Nine requests log eight sounds: the effect pool holds eight sources.
        for (var i = 0; i < 9; i++)
        {
            sound.PlaySE(SoundManager.SEType.Hint);
        }
        Assert.Equal(8, log.Count);
        // A fade to 0 over 0.4 s has ended after 0.5 s.
        sound.FadeVolume(0, 0.4f);
        Host.Run(0.5f);
        Assert.Equal(0, sound.GetComponent<AudioSource>().volume);
        // The volume set here applies to the next music, as its log line shows.
        sound.SetVolume(0.5f);
        sound.PlayBGM(SoundManager.BGMType.Main, 0);
        Host.Run(0.2f);
        Assert.True(Logged("sound: MainBgm0 (volume 0.5, loop)"));
    }

    [Fact]
    public void EncryptedPrefsRoundTripUnderEncryptedKeys()
    {
        // A non-ASCII value checks that text survives the round trip.
        CryptPlayerPrefs.SetString("name", "ワンライン");
        CryptPlayerPrefs.SetInt("int", -7);
        CryptPlayerPrefs.SetFloat("float", 2.5f);
        CryptPlayerPrefs.SetBool("bool", true);
        CryptPlayerPrefs.SetIntArray("ints", new[] { 7, 9, 11, 13, 15 });
        CryptPlayerPrefs.SetFloatArray("floats", new[] { 0.5f });
        CryptPlayerPrefs.SetBoolArray("bools", new[] { true, false });
        // Restart saves PlayerPrefs and drops the caches, so the reads below come from saved data.
        Restart();
        Assert.Equal("ワンライン", CryptPlayerPrefs.GetString("name"));
        Assert.Equal(-7, CryptPlayerPrefs.GetInt("int"));
        Assert.Equal(2.5f, CryptPlayerPrefs.GetFloat("float"));
        Assert.True(CryptPlayerPrefs.GetBool("bool"));
        Assert.Equal(new[] { 7, 9, 11, 13, 15 }, CryptPlayerPrefs.GetIntArray("ints"));
        Assert.Equal(new[] { 0.5f }, CryptPlayerPrefs.GetFloatArray("floats"));
        Assert.Equal(new[] { true, false }, CryptPlayerPrefs.GetBoolArray("bools"));
        // The plain key is not stored, and the value under the Base64 of the key is not the Base64
        // of the value, so both are stored transformed.
        Assert.False(PlayerPrefs.HasKey("name"));
        Assert.NotEqual(Convert.ToBase64String(Encoding.UTF8.GetBytes("ワンライン")), PlayerPrefs.GetString(Convert.ToBase64String(Encoding.UTF8.GetBytes("name"))));
        CryptPlayerPrefs.DeleteKey("int");
        // A deleted key gives the default passed.
        Assert.Equal(3, CryptPlayerPrefs.GetInt("int", 3));
    }

    [Fact]
    public void EncryptedPrefsGiveTheDefaultsForMissingKeysAndOnlyAStored1IsTrue()
    {
        Assert.Equal("none", CryptPlayerPrefs.GetString("missing", "none"));
        Assert.Equal(1.5f, CryptPlayerPrefs.GetFloat("missing", 1.5f));
        Assert.True(CryptPlayerPrefs.GetBool("missing", true));
        // With a length and a default, a missing array gives that many copies: 2 and 4 give {4,
        // 4}.
        Assert.Equal(new[] { 4, 4 }, CryptPlayerPrefs.GetIntArray("missing", 2, 4));
        Assert.Equal(new[] { true }, CryptPlayerPrefs.GetBoolArray("missing", 1, true));
        // Only a stored 1 reads as true: 2 gives false even with a default of true.
        CryptPlayerPrefs.SetInt("flag", 2);
        Assert.False(CryptPlayerPrefs.GetBool("flag", true));
    }

    [Fact]
    public void ShopButtonShowsItsTextsAndEmitsItsItemOnClick()
    {
        var holder = new GameObject("Buy");
        holder.SetActive(false);
        var shop = holder.AddComponent<ShopHintItemButton>();
        holder.AddComponent<Image>();
        foreach (var field in new[] { "productText", "priceText", "hintCount" })
        {
            // Each text field gets a label reading old, which activation must clear.
            Program.Set(shop, field, View.Label(holder.transform, field, "old", 0, 0));
        }
        var batch = View.Add<Image>(holder.transform, "batch", 0, 0, 10, 10);
        Program.Set(shop, "batch", batch);
        Program.Set(shop, "button", holder.GetComponent<Button>());
        holder.SetActive(true);
        // After activation no old text is shown and the batch image is hidden.
        Assert.False(Shows("old") || batch.gameObject.activeSelf);

        shop.ProductText = "10 hints";
        shop.PriceText = "¥120";
        shop.HintCount = 10;
        // The item and the click stream are reached through the IShopButton interface.
        IShopButton button = shop;
        button.Item = new IAPItemMaster.ItemElement { ProductId = "hint10" };
        IAPItemMaster.ItemElement clicked = null;
        button.OnClickAsObservable().Subscribe(item => clicked = item);
        // A tap on the holder's name reaches its Button, and the click emits the current Item.
        Assert.True(Host.Tap("Buy"));
        Assert.Same(button.Item, clicked);
        Assert.True(Shows("\"10 hints\"") && Shows("\"¥120\"") && Shows("\"10\""));
    }

    [Fact]
    public void RecommendCellDownloadsItsIconFadesInAndReportsClicks()
    {
        // Serves PNG for /icon.png and 404 for any other path.
        using (var server = new LocalServer(path => path == "/icon.png" ? LocalServer.Response("200 OK", null, "PNG") : LocalServer.Response("404 Not Found", null)))
        {
            // UNITY_HOST_MAP sends requests for icon.example to the local server, so the https
            // URLs below are answered by it.
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "icon.example=" + server.Address);
            // The cell's download failure is reported through this GA object.
            new GameObject("GA").AddComponent<GoogleAnalyticsV4>();
            var holder = new GameObject("Cell");
            holder.SetActive(false);
            var cell = holder.AddComponent<RecommendCellButton>();
            Program.Set(cell, "titleText", View.Label(holder.transform, "Title", "old", 0, 0));
            Program.Set(cell, "subTitleText", View.Label(holder.transform, "SubTitle", "old", 0, 0));
            var icon = View.Add<RawImage>(holder.transform, "Icon", 0, 0, 10, 10);
            Program.Set(cell, "IconImage", icon);
            var group = holder.AddComponent<CanvasGroup>();
            Program.Set(cell, "canvasGroup", group);
            holder.SetActive(true);
            // The cell starts transparent and fades in once its icon arrives.
            Assert.Equal(0, group.alpha);
            Assert.False(Shows("old"));

            cell.SetTitleText("Puzzle");
            cell.SetIcon("https://icon.example/icon.png");
            RecommendCellButton clicked = null;
            cell.OnClickEvent += c => clicked = c;
            cell.OnClick();
            // Half a second covers the download and the fade to full alpha.
            Host.Run(0.5f);
            Assert.Equal(1, group.alpha);
            Assert.NotNull(icon.texture);
            Assert.Same(cell, clicked);
            Assert.True(Shows("\"Puzzle\""));

            // A 404 is reported as a non-fatal GA exception carrying the status text.
            cell.SetIcon("https://icon.example/missing.png");
            Host.Run(0.1f);
            Assert.True(Logged("GA exception description=404 Not Found fatal=False"));
        }
    }

    [Fact]
    public void HelpersConvertAsTheirCallersExpect()
    {
        // The default platform and A/B value give android and overseas_v1.3; iPhone with value B
        // gives ios and overseas_v1.6.
        Assert.Equal("https://s3-ap-northeast-1.amazonaws.com/belravio/adswitcher/com.taldanor.oneline/android/overseas_v1.3/adswitcher.json", ConfigUrlBuilder.Build());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.EndsWith("/ios/overseas_v1.6/adswitcher.json", ConfigUrlBuilder.Build(ABTestValue.B));
        // Empty text gives null; the fraction is dropped, so 86400.5 s is exactly 1970-01-02 00:00
        // UTC.
        Assert.Null(new DateTime().ParseUnixTime(""));
        Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), new DateTime().ParseUnixTime("86400.5"));
        Assert.Equal(86400, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToUnixTimeSec());
        // Channels from 0 to 1 become upper-case hex, 0.5 giving 7F, and alpha follows in lower
        // case.
        Assert.Equal("#FF7F00ff", new Color(1, 0.5f, 0).ToHexString());
        Assert.Equal(SoundManager.SEType.ConnectAll, EnumHelper.FromInt<SoundManager.SEType>(2));
        Assert.Equal(SoundManager.SEType.Select, EnumHelper.FromInt<SoundManager.SEType>(9));
        // Log.D formats like string.Format, and Log.T joins its arguments with a comma and a
        // space.
        Log.D("stage {0}", 3);
        Log.W("careful");
        Log.T(1, "a");
        Assert.Equal(new[] { "stage 3", "careful", "1, a" }, log);
        Play();
        // CanvasHelper.Size reads 1242 by 2208 once a scene is built.
        Assert.Equal(new Vector2(1242, 2208), CanvasHelper.Size);
    }
}
