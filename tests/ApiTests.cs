/*
 * Checks LeChuckAPI.Api, reached through GameManager.instance.lechuck, in two modes. On Android it
 * runs in simulation: it becomes ready about a second after start and answers calls with canned
 * data, most of them at once. On WebGL it waits for the page. There the tests read its requests
 * from Engine.externalCalls and Engine.externalEvals and answer them by feeding page messages to
 * _onJSMessage, as Answer does.
 */
using System;
using System.Linq;
using System.Threading;
using com.lantavik.gamemgmt;
using Firebase.Analytics;
using UnityEngine;
using Xunit;
using Api = LeChuckAPI.Api;
using Response = LeChuckAPI.LeChuckAPIResponse;

public class ApiTests
{
    static Api Boot(RuntimePlatform platform = RuntimePlatform.Android)
    {
        Program.Start(platform);
        return GameManager.instance.lechuck.api;
    }

    static void PageMessage(string message) => GameManager.instance.lechuck._onJSMessage(message);

    // Answers the last ExternalCall of a method as the page would.
    static void Answer(string method, string payload) =>
        PageMessage(Engine.externalCalls.Last(c => c.Key == "LeChuckAPI.unity." + method).Value[0] + "~|#|~" + payload);

    // Runs the page script that loads the API, on a page with the given query, and gives the address
    // of the script it appends.
    static string LoadedScriptSource(string query)
    {
        // Jint runs the loader script against a minimal fake page: location.search carries the
        // query, and document.body.appendChild records the element it gets, whose src is then read
        // back.
        Jint.Engine page = new Jint.Engine();
        page.SetValue("query", query);
        page.Execute("var appended; var location = { search: query }; var document = { createElement: function () { return {}; }, "
            + "body: { appendChild: function (element) { appended = element; } } };");
        page.Execute(Engine.externalEvals.Single());
        return page.Evaluate("appended.src").ToString();
    }

    [Fact]
    public void SimulationModeBecomesReadyOneSecondAfterStart()
    {
        Api api = Boot();
        Api.User readyUser = null;
        bool readySimulationMode = false;
        api.onReady((sim, info, user) => { readySimulationMode = sim; readyUser = user; });
        Assert.Throws<LeChuckAPI.LeChuckAPIException>(() => api.apiInfo);
        Assert.Throws<LeChuckAPI.LeChuckAPIException>(() => api.currentUser);
        // Readiness lands between 0.8 and 1.2 seconds after start, when onReady receives the
        // simulation flag and the simulated demo user.
        Engine.Run(0.8f);
        Assert.False(GameManager.instance.IsLechuckApiReady());
        Assert.Null(readyUser);
        Engine.Run(0.4f);
        Assert.True(GameManager.instance.IsLechuckApiReady());
        Assert.True(readySimulationMode);
        Assert.Equal("demo_user", readyUser.uid);
        Assert.Equal(("0.0.5", "en_US"), (api.apiInfo.unityApiVersion, api.apiInfo.locale));
        Api.User late = null;
        // A handler added after readiness runs at once, with the same user object.
        api.onReady((sim, info, user) => late = user);
        Assert.Same(api.currentUser, late);
        // Login and register are refused as invalid calls in simulation mode.
        Assert.Equal(Response.InvalidCall, api.login());
        Assert.Equal(Response.InvalidCall, api.register());
    }

    [Fact]
    public void SimulatedCallsAnswerWithParsedResponses()
    {
        Api api = Boot();
        Assert.Equal(Response.ApiNotReady, api.login());
        Engine.Run(1.2f);
        int calls = 0; // every callback is answered at once
        api.putStat(r => { calls++; Assert.Equal((true, 42, "score"), (r.success, r.value, r.uid)); }, "score", 42);
        api.getStat(r => { calls++; Assert.Equal((10, 1500892229833), (r.value, r.timestamp)); }, "score");
        api.itemList(r => { calls++; Assert.Equal(new[] { 818, 13 }, r.items.Select(i => i.id)); });
        api.itemBuy(r => { calls++; Assert.Equal(("test2", 3, 3), (r.items[0].uid, r.items[0].qty, r.items[0].stock)); }, "test2", 3);
        // The dynamic buy echoes its four arguments joined by "|": 5, t, i, d become "5|t|i|d".
        api.itemBuyDynamic(r => { calls++; Assert.Equal("5|t|i|d", r.items[0].dynamic_payload); }, 5, "t", "i", "d");
        api.itemInventory(r => { calls++; Assert.Equal(new[] { "test", "test2" }, r.items.Select(i => i.item.uid)); });
        api.itemConsume(r => { calls++; Assert.Equal((2, "test", "0"), (r.qty, r.uid, r.new_stock)); }, "test", 2);
        api.itemDetail(r => { calls++; Assert.Equal(("gem", 818), (r.item.uid, r.item.id)); }, "gem");
        api.itemStock(r => { calls++; Assert.Equal(("gem", 1), (r.item.uid, r.stock)); }, "gem");
        api.getCurrentUserFriends(r =>
        {
            calls++;
            Assert.Equal(new[] { "friend_one", "friend_two" }, r.friends.Select(f => f.uid));
            Assert.Equal(1482223565844, r.friends[0].timestamp);
        });
        api.getUser(r => { calls++; Assert.Equal(("199", "other_user"), (r.id, r.uid)); }, 199);
        api.getSize(r => { calls++; Assert.Equal((1080, 1920), (r.width, r.height)); });
        api.share(r => { calls++; Assert.Equal(new[] { 5, 199 }, r.users); }, new[] { 5 });
        api.challenge(r => { calls++; Assert.Equal("{}", r.customParameters); }, null, true, true, "{}");
        api.videoRewardHasCampaigns("key", () => calls++, () => calls = -99);
        // Each callback adds one, so 15 holds only if every call answered, and a KO from
        // videoRewardHasCampaigns would have reset the count to -99.
        Assert.Equal(15, calls);
    }

    [Fact]
    public void FailureAnswersKeepDefaults()
    {
        Api api = Boot();
        Engine.Run(1.2f);
        int calls = 0;
        // A trailing false picks the simulated failure: success is false, errorType names the
        // error and numeric fields stay at their defaults.
        api.getStat(r => { calls++; Assert.Equal((false, "NOT_FOUND", 0), (r.success, r.errorType, r.value)); }, "score", false);
        api.itemStock(r => { calls++; Assert.Equal(("gem", 0), (r.item.uid, r.stock)); }, "gem", false);
        api.itemBuy(r => { calls++; Assert.Equal(("CANCELLED", 0), (r.errorType, r.items.Length)); }, "gem", 1, false);
        api.itemConsume(r => { calls++; Assert.Equal(("LIMIT_EXCEEDED", 0), (r.errorType, r.qty)); }, "gem", 1, false);
        api.getCurrentUserFriends(r => { calls++; Assert.Empty(r.friends); }, 20, 0, false);
        api.getUser(r => { calls++; Assert.Equal((false, 0, true), (r.success, r.level, r.isGuest)); }, 599, false);
        // For the campaign check, failure means its KO runs; the OK would set -99.
        api.videoRewardHasCampaigns("key", () => calls = -99, () => calls++, false);
        Assert.Equal(7, calls);
    }

    [Fact]
    public void TimedSimulationAnswers()
    {
        Api api = Boot();
        Engine.Run(1.2f);
        string ad = "";
        // The rewarded video opens and pauses at once, completes within 0.6 s while still paused,
        // and closes by 1.1 s, restoring the time scale.
        api.videoRewardShowAd(() => ad += "open", () => ad += "close", () => ad += "complete");
        Assert.Equal(("open", 0f), (ad, Time.timeScale));
        Engine.Run(0.6f);
        Assert.Equal(("opencomplete", 0f), (ad, Time.timeScale));
        Engine.Run(0.5f);
        Assert.Equal(("opencompleteclose", 1f), (ad, Time.timeScale));
        string interlevel = "";
        // The interlevel ad reports start and pauses, then reports endOk within 0.6 s.
        api.showInterlevelAd(r => interlevel += r.adEvent);
        Assert.Equal(("start", 0f), (interlevel, Time.timeScale));
        Engine.Run(0.6f);
        Assert.Equal(("startendOk", 1f), (interlevel, Time.timeScale));
        api.showInterlevelAd(r => interlevel = r.adEvent, "", true, false);
        Assert.Equal(("endKo", 1f), (interlevel, Time.timeScale)); // failure: no pause left behind
        bool gone = false;
        // The disconnect handler fires only after its 0.5 s delay: not at 0.3 s, but by 0.6 s.
        api.onUserDisconnect(() => gone = true, 0.5f);
        Engine.Run(0.3f);
        Assert.False(gone);
        Engine.Run(0.3f);
        Assert.True(gone);
    }

    [Fact]
    public void WebGLHandshakeAndCallsAnsweredByHand()
    {
        Api api = Boot(RuntimePlatform.WebGLPlayer);
        api.debug = true;
        Assert.False(api.isSimulationMode());
        // Start-up evaluates one loader script that names the loader URL; with no query the script
        // appends that URL unchanged.
        Assert.Contains(LeChuckAPI.unityAPILoaderUrl, Engine.externalEvals.Single());
        Assert.Equal(LeChuckAPI.unityAPILoaderUrl, LoadedScriptSource(""));
        // A mp_api_js_url query pointing at another version under the same base swaps in that
        // version's loader path, v2/latest.js giving v2/unity/loader.js; an address on another
        // host is ignored and the default loader kept.
        string otherVersion = LeChuckAPI.unityAPILoaderUrl.Replace("unity/loader.js", "v2/latest.js");
        Assert.Equal(LeChuckAPI.unityAPILoaderUrl.Replace("unity/loader.js", "v2/unity/loader.js"),
            LoadedScriptSource("?mp_api_js_url=" + Uri.EscapeDataString(otherVersion)));
        Assert.Equal(LeChuckAPI.unityAPILoaderUrl, LoadedScriptSource("?mp_api_js_url=" + Uri.EscapeDataString("https://example.com/latest.js")));
        bool? readySimulationMode = null;
        api.onReady((sim, info, user) => readySimulationMode = sim);
        // Without the page nothing happens: 1.5 s later the API is still not ready, unlike in
        // simulation.
        Engine.Run(1.5f);
        Assert.False(api.isReady());
        // The apiReady message starts the handshake: the API sends its own version and asks for
        // info and the current user, and becomes ready only after both answers.
        PageMessage("apiReady");
        Assert.Contains(Engine.externalCalls, c => c.Key == "LeChuckAPI.unity.setUnityApiVersion");
        Answer("getInfo", "{\"apiVersion\":\"1\",\"locale\":\"es_ES\"}");
        Assert.False(api.isReady());
        Answer("getCurrentUser", "{\"id\":\"7\",\"uid\":\"ana\"}");
        Assert.True(GameManager.instance.IsLechuckApiReady());
        Assert.False(readySimulationMode);
        Assert.Equal(("ana", "es_ES"), (api.currentUser.uid, api.apiInfo.locale));
        int gets = 0;
        api.getStat(r => gets += r.value, "score");
        Assert.Equal("score", ((string[])Engine.externalCalls.Last().Value[1])[0]);
        // Answering getStat twice adds 5 only once, so a call's callback is dropped after its
        // first answer; onPlayerResize instead stays registered and runs on every answer.
        Answer("getStat", "{\"value\":5}");
        Answer("getStat", "{\"value\":5}");
        Assert.Equal(5, gets);
        int resized = 0;
        api.onPlayerResize(() => resized++);
        Answer("onPlayerResize", "null");
        Answer("onPlayerResize", "null");
        Assert.Equal(2, resized);
        int before = Engine.externalCalls.Count;
        // Three low-priority writes, two of them to the same stat, add only two external calls.
        api.putStatLowPriority("score", 1);
        api.putStatLowPriority("score", 2);
        api.putStatLowPriority("level", 1);
        Assert.Equal(before + 2, Engine.externalCalls.Count);
        Assert.Equal(Response.Acknowledged, api.showComments());
        Assert.Equal("LeChuckAPI.unity.showComments", Engine.externalCalls.Last().Key);
        PageMessage("garbage");
        Assert.Contains(Engine.log, l => l.StartsWith("Warning: ") && l.Contains("Invalid parameters received: garbage"));
    }

    [Fact]
    public void FirebaseEnablesCollectionAndSetsUserIdOnlyWhenApiReady()
    {
        Boot();
        Engine.Run(0.3f); // GMStart runs before the simulated API is ready
        // SpinUntil polls for up to 5 seconds because Firebase sets these values from a task off
        // the test thread; with the API not yet ready, no user id is set.
        Assert.True(SpinWait.SpinUntil(() => FirebaseAnalytics.collectionEnabled, 5000));
        Assert.Null(FirebaseAnalytics.userId);
        Boot(RuntimePlatform.WebGLPlayer); // the page answers the handshake before GMStart
        PageMessage("apiReady");
        Answer("getInfo", "{}");
        // The id "7" from the handshake answer becomes the analytics user id.
        Answer("getCurrentUser", "{\"id\":\"7\"}");
        Engine.Run(0.3f);
        Assert.True(SpinWait.SpinUntil(() => FirebaseAnalytics.userId == "7", 5000));
        Assert.True(FirebaseAnalytics.collectionEnabled);
    }
}
