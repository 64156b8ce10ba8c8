/*
 * Reports app, shop, story and currency events to the Adjust SDK. Callers first store parameter
 * values in the shared static data dictionary through Set or SetPrice, then call Send with an
 * AEvent. Send may swap a story event for its first-time-user variant and picks an event token
 * from one of two per-market tables. It then adds the parameters that event type carries, plus
 * common player-progress values, and tracks the event. Many event types stop at an early return
 * and are never tracked. Counters kept in PlayerPrefs drive one-off flag events and the is_first
 * parameter, and the token tables exist only after Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;
using Book;
using TelreTro;
using MelmetiaEx;
using TMPro;
using System;

/// <summary>
/// Unity component whose lifecycle methods (Awake, Start, OnApplicationPause) set up state and the
/// SDK, while every reporting method is static so any code can call it without a reference. Those
/// static methods still depend on this component's Awake having filled the token tables.
/// </summary>
public class AnalyticsManager : Base
{
    #region PROPERTY

    /// <summary>
    /// Number of tracked purchase_success events, kept in PlayerPrefs so it survives restarts and
    /// reads 0 on a fresh install. Send uses it to decide whether to emit the first-purchase flag
    /// and what to put in is_first.
    /// </summary>
    static int PurchaseCount
    {
        // The key string is used exactly as written. Changing it would make existing installs read
        // the default 0 again and report another first purchase.
        get { return PlayerPrefs.GetInt("analytics.pruchase.count", 0); }
        set { PlayerPrefs.SetInt("analytics.pruchase.count", value); }
    }
    /// <summary>
    /// Shared by the subscription and subscription_gp_4kh cases, so whichever of the two is tracked
    /// first carries is_first "true" and later ones carry "false".
    /// </summary>
    static int SubscribeCount
    {
        get { return PlayerPrefs.GetInt("analytics.subscription.count", 0); }
        set { PlayerPrefs.SetInt("analytics.subscription.count", value); }
    }
    /// <summary>
    /// Only compared with zero in Send. Once it has been raised to 1, flag_first_open is not sent
    /// again on this install.
    /// </summary>
    static int OpenCount
    {
        get { return PlayerPrefs.GetInt("analytics.open.count", 0); }
        set { PlayerPrefs.SetInt("analytics.open.count", value); }
    }

    #endregion

    #region SCRIPT

    /// <summary>
    /// Parameter values for outgoing events, stored as strings and keyed by AParam. Entries are
    /// only added or overwritten, never removed here, so a value set for one event stays in place
    /// and is reused by later events until a new Set replaces it.
    /// </summary>
    public static Dictionary<AParam, string> data = new Dictionary<AParam, string>();
    /// <summary>
    /// Event tokens used when the network market is Bazaar, filled in Awake and looked up by Send
    /// with the indexer.
    /// </summary>
    static Dictionary<AEvent, string> token_cb = new Dictionary<AEvent, string>();
    /// <summary>
    /// Event tokens for every other market. Besides the same events as token_cb, it also holds the
    /// _gp_4kh and _gp_ha events.
    /// </summary>
    static Dictionary<AEvent, string> token_gp_cb = new Dictionary<AEvent, string>();
    /// <summary>
    /// String from MonoEx.GetPersianDateTime for the first launch, loaded from or saved to
    /// PlayerPrefsEx in Awake so it keeps the same value on later runs.
    /// </summary>
    static string installDate = string.Empty;
    /// <summary>
    /// Last value computed by SetPrice, shared by every revenue-carrying event. Call SetPrice
    /// before sending a purchase or subscription, or the previous amount is reused.
    /// </summary>
    static float revenue = 0;

    /// <summary>
    /// Runs once per component load: fixes the install date, advances the session counter and fills
    /// both token tables. Send called before this point finds no tokens and tracks nothing.
    /// </summary>
    private void Awake()
    {
        // init install date
        installDate = PlayerPrefsEx.GetString("dtd_install_date", string.Empty);
        // An empty stored value means no date was saved yet, so this is treated as the first
        // launch and today's date is written.
        if (installDate.IsNullOrEmpty())
        {
            installDate = MonoEx.GetPersianDateTime(DateTime.Now);
            PlayerPrefsEx.SetString("dtd_install_date", installDate);
        }

        // init session
        int session = PlayerPrefsEx.GetInt("dtd_session_number", 0) + 1;
        // The stored count is raised before use, so a saved 4 becomes session 5 for this run and 5
        // is persisted for the next one.
        PlayerPrefsEx.SetInt("dtd_session_number", session);
        // Putting the session number into data lets the common-parameter block in Send attach it
        // to every event that reaches it.
        Set(AParam.session, session);

        // Each AEvent maps to one token string. Send reads this with the indexer, so an event
        // missing from the table throws inside Send's try and is dropped without being tracked.
        token_cb[AEvent.app_open] = "a70bbf";
        token_cb[AEvent.app_start] = "32nc5v";
        token_cb[AEvent.app_close] = "6bqihi";
        token_cb[AEvent.app_minimize] = "rc0zjv";
        token_cb[AEvent.tutorial_start] = "ndk9i4";
        token_cb[AEvent.tutorial_step] = "8951n6";
        token_cb[AEvent.tutorial_finish] = "bwmcq0";
        token_cb[AEvent.ftue_invite_success] = "q2ftey";
        token_cb[AEvent.ftue_invite_failed] = "y0ip6d";
        token_cb[AEvent.ftue_invite_close] = "utlegy";
        token_cb[AEvent.ftue_story_open] = "cz9qop";
        token_cb[AEvent.ftue_story_load] = "g9dpzz";
        token_cb[AEvent.ftue_story_end] = "smhjuh";
        token_cb[AEvent.ftue_story_back] = "lx5osl";
        token_cb[AEvent.profile_open] = "bzpshx";
        token_cb[AEvent.profile_back] = "cl5qrd";
        token_cb[AEvent.profile_enter_name] = "v3nyp7";
        token_cb[AEvent.profile_invite_friend] = "mstcru";
        token_cb[AEvent.profile_writer] = "p48kbp";
        token_cb[AEvent.profile_writer_signup] = "mt1rwz";
        token_cb[AEvent.daily_reward_popup] = "bls9yh";
        token_cb[AEvent.daily_reward_claim] = "lpukxu";
        token_cb[AEvent.daily_reward_back] = "ym5d4d";
        token_cb[AEvent.sink_source] = "b2ey6e";
        token_cb[AEvent.Setting_open] = "4sokl5";
        token_cb[AEvent.Setting_back] = "lxtivq";
        token_cb[AEvent.Setting_music_on] = "tfvtu9";
        token_cb[AEvent.Setting_music_off] = "kww6h2";
        token_cb[AEvent.Setting_rules] = "pa60fr";
        token_cb[AEvent.Setting_support] = "c19n3h";
        token_cb[AEvent.Setting_survey] = "bronx9";
        token_cb[AEvent.vitrin_story] = "4d0sy6";
        token_cb[AEvent.shop_open] = "1c1y5f";
        token_cb[AEvent.shop_select_pack] = "82a52n";
        token_cb[AEvent.purchase_success] = "r96uzi";
        token_cb[AEvent.purchase_failed] = "gx6ucs";
        token_cb[AEvent.shop_close] = "cwjckg";
        token_cb[AEvent.preview_popup] = "dwuddq";
        token_cb[AEvent.preview_start] = "i6bbxe";
        token_cb[AEvent.preview_continue] = "sdr1zl";
        token_cb[AEvent.preview_reset_popup] = "xd86dm";
        token_cb[AEvent.preview_reset_success] = "7ovn5l";
        token_cb[AEvent.preview_reset_failed] = "fhc7ik";
        token_cb[AEvent.preview_nextpage] = "vvjvzb";
        token_cb[AEvent.preview_previusepage] = "qes8ul";
        token_cb[AEvent.preview_opinion] = "jmgu0q";
        token_cb[AEvent.opinion_rate] = "bvrjf2";
        token_cb[AEvent.opinion_comment] = "q725ku";
        token_cb[AEvent.opinion_confirm] = "2g5hai";
        token_cb[AEvent.preview_back] = "m58mnb";
        token_cb[AEvent.preview_report_story] = "l3i15h";
        token_cb[AEvent.story_load] = "uilp9b";
        token_cb[AEvent.story_open] = "44ftbf";
        token_cb[AEvent.story_progress_tap] = "nqwk4h";
        token_cb[AEvent.story_select] = "c83l2u";
        token_cb[AEvent.story_settings_back] = "n2dh9u";
        token_cb[AEvent.story_choice] = "eh5ox7";
        token_cb[AEvent.story_hair] = "jqh3so";
        token_cb[AEvent.story_body] = "fg8t3v";
        token_cb[AEvent.story_shop_item_failed] = "lri1hi";
        token_cb[AEvent.story_shop_item_success] = "vniciv";
        token_cb[AEvent.story_type_name] = "nhb7co";
        token_cb[AEvent.story_reward] = "45snl9";
        token_cb[AEvent.story_settings_open] = "d3g8zp";
        token_cb[AEvent.story_settings_share] = "2dc24k";
        token_cb[AEvent.story_settings_music_off] = "wzu16x";
        token_cb[AEvent.story_settings_music_on] = "enxilu";
        token_cb[AEvent.story_close] = "tq4to7";
        token_cb[AEvent.story_back] = "dpxvc7";
        token_cb[AEvent.story_end] = "lgd2sp";
        token_cb[AEvent.low_currency] = "feaxd8";
        token_cb[AEvent.low_currency_shop_success] = "3sz91j";
        token_cb[AEvent.low_currency_shop_failed] = "5jkjaj";
        token_cb[AEvent.low_currency_ad] = "e0m0vn";
        token_cb[AEvent.low_currency_close] = "w0zqle";
        token_cb[AEvent.season_rating_popup] = "9zqks6";
        token_cb[AEvent.season_rating] = "op1jgf";
        token_cb[AEvent.server_error] = "bhk1y9";
        token_cb[AEvent.subscription] = "2l59nw";
        token_cb[AEvent.unsubscription] = "my4mps";
        token_cb[AEvent.flag_first_open] = "lus31k";
        token_cb[AEvent.flag_first_purchase] = "pkhb7g";
        token_cb[AEvent.flag_first_ad_finished] = "dfuret";
        token_cb[AEvent.flag_first_chapter_load] = "om802u";
        token_cb[AEvent.flag_first_book_end] = "5ym9sn";
        token_cb[AEvent.flag_first_chapter_complete] = "cftg2m";
        token_cb[AEvent.flag_5chapter_complete] = "4m1q9v";
        token_cb[AEvent.flag_10chapter_complete] = "7d2v45";
        token_cb[AEvent.flag_15chapter_complete] = "oe3rkc";
        token_cb[AEvent.flag_20chapter_complete] = "r4s27r";

        // Same events as above with the tokens used outside Bazaar. The two tables must stay in
        // step, or one market silently stops reporting an event.
        token_gp_cb[AEvent.app_open] = "yam8p1";
        token_gp_cb[AEvent.app_start] = "6kz5w1";
        token_gp_cb[AEvent.app_close] = "6qi4o6";
        token_gp_cb[AEvent.app_minimize] = "74v2fz";
        token_gp_cb[AEvent.tutorial_start] = "d2vmmp";
        token_gp_cb[AEvent.tutorial_step] = "ebzp5m";
        token_gp_cb[AEvent.tutorial_finish] = "xhxpl7";
        token_gp_cb[AEvent.ftue_invite_success] = "ytw30g";
        token_gp_cb[AEvent.ftue_invite_failed] = "y1goj6";
        token_gp_cb[AEvent.ftue_invite_close] = "g12vip";
        token_gp_cb[AEvent.ftue_story_open] = "3ws126";
        token_gp_cb[AEvent.ftue_story_load] = "52x7hi";
        token_gp_cb[AEvent.ftue_story_end] = "w794qk";
        token_gp_cb[AEvent.ftue_story_back] = "d0n87d";
        token_gp_cb[AEvent.profile_open] = "8k07yy";
        token_gp_cb[AEvent.profile_back] = "8jn13k";
        token_gp_cb[AEvent.profile_enter_name] = "usaq64";
        token_gp_cb[AEvent.profile_invite_friend] = "tswbh5";
        token_gp_cb[AEvent.profile_writer] = "vq89p6";
        token_gp_cb[AEvent.profile_writer_signup] = "nfudkn";
        token_gp_cb[AEvent.daily_reward_popup] = "8ytnc1";
        token_gp_cb[AEvent.daily_reward_claim] = "64dbvy";
        token_gp_cb[AEvent.daily_reward_back] = "gfpdzx";
        token_gp_cb[AEvent.sink_source] = "e2phmd";
        token_gp_cb[AEvent.Setting_open] = "n183is";
        token_gp_cb[AEvent.Setting_back] = "vdmcjx";
        token_gp_cb[AEvent.Setting_music_on] = "4x2vch";
        token_gp_cb[AEvent.Setting_music_off] = "osyu30";
        token_gp_cb[AEvent.Setting_rules] = "xy3gbu";
        token_gp_cb[AEvent.Setting_support] = "by0m9f";
        token_gp_cb[AEvent.Setting_survey] = "kwk7ep";
        token_gp_cb[AEvent.vitrin_story] = "qq2g68";
        token_gp_cb[AEvent.shop_open] = "ejq047";
        token_gp_cb[AEvent.shop_select_pack] = "87i2xr";
        token_gp_cb[AEvent.purchase_success] = "9zi7zp";
        token_gp_cb[AEvent.purchase_failed] = "anggz5";
        token_gp_cb[AEvent.shop_close] = "ydweoo";
        token_gp_cb[AEvent.preview_popup] = "u18zdf";
        token_gp_cb[AEvent.preview_start] = "ny4ytc";
        token_gp_cb[AEvent.preview_continue] = "rdks12";
        token_gp_cb[AEvent.preview_reset_popup] = "6d4bce";
        token_gp_cb[AEvent.preview_reset_success] = "i12796";
        token_gp_cb[AEvent.preview_reset_failed] = "khdtra";
        token_gp_cb[AEvent.preview_nextpage] = "u01oxn";
        token_gp_cb[AEvent.preview_previusepage] = "ynznrn";
        token_gp_cb[AEvent.preview_opinion] = "ej3iih";
        token_gp_cb[AEvent.opinion_rate] = "coj9ju";
        token_gp_cb[AEvent.opinion_comment] = "aomvp1";
        token_gp_cb[AEvent.opinion_confirm] = "k4dahl";
        token_gp_cb[AEvent.preview_back] = "bk43wn";
        token_gp_cb[AEvent.preview_report_story] = "yjsq8r";
        token_gp_cb[AEvent.story_load] = "u1m46n";
        token_gp_cb[AEvent.story_open] = "2m760f";
        token_gp_cb[AEvent.story_progress_tap] = "8d6kns";
        token_gp_cb[AEvent.story_select] = "vml856";
        token_gp_cb[AEvent.story_settings_back] = "w8rf8k";
        token_gp_cb[AEvent.story_choice] = "lny0y9";
        token_gp_cb[AEvent.story_hair] = "gvfpcb";
        token_gp_cb[AEvent.story_body] = "pn9ykx";
        token_gp_cb[AEvent.story_shop_item_failed] = "5eop2c";
        token_gp_cb[AEvent.story_shop_item_success] = "np3t8w";
        token_gp_cb[AEvent.story_type_name] = "k4obqd";
        token_gp_cb[AEvent.story_reward] = "20lw6i";
        token_gp_cb[AEvent.story_settings_open] = "ku6uwm";
        token_gp_cb[AEvent.story_settings_share] = "qfdj0u";
        token_gp_cb[AEvent.story_settings_music_off] = "4duarw";
        token_gp_cb[AEvent.story_settings_music_on] = "yv66zy";
        token_gp_cb[AEvent.story_close] = "rgy44x";
        token_gp_cb[AEvent.story_back] = "geuhx2";
        token_gp_cb[AEvent.story_end] = "jipwqg";
        token_gp_cb[AEvent.low_currency] = "sapdr2";
        token_gp_cb[AEvent.low_currency_shop_success] = "ypgtj4";
        token_gp_cb[AEvent.low_currency_shop_failed] = "1mj9jc";
        token_gp_cb[AEvent.low_currency_ad] = "7k7swc";
        token_gp_cb[AEvent.low_currency_close] = "25se9p";
        token_gp_cb[AEvent.season_rating_popup] = "rsp2w9";
        token_gp_cb[AEvent.season_rating] = "7dwdzs";
        token_gp_cb[AEvent.server_error] = "kcqgbu";
        token_gp_cb[AEvent.subscription] = "nj2a2t";
        token_gp_cb[AEvent.unsubscription] = "e1deu4";
        token_gp_cb[AEvent.flag_first_open] = "6it4lf";
        token_gp_cb[AEvent.flag_first_purchase] = "81px3h";
        token_gp_cb[AEvent.flag_first_ad_finished] = "bliktl";
        token_gp_cb[AEvent.flag_first_chapter_load] = "3jdc17";
        token_gp_cb[AEvent.flag_first_book_end] = "u67pa2";
        token_gp_cb[AEvent.flag_first_chapter_complete] = "d6oysp";
        token_gp_cb[AEvent.flag_5chapter_complete] = "43u2oy";
        token_gp_cb[AEvent.flag_10chapter_complete] = "s89s2d";
        token_gp_cb[AEvent.flag_15chapter_complete] = "sufv6q";
        token_gp_cb[AEvent.flag_20chapter_complete] = "2besgx";

        // These entries exist only in this table. On Bazaar, Send's lookup for them throws and the
        // event is not tracked.
        token_gp_cb[AEvent.unsubscription_gp_4kh] = "sf8sk2";
        token_gp_cb[AEvent.unsubscription_failed_gp_4kh] = "ms7rb0";
        token_gp_cb[AEvent.subscription_gp_4kh] = "2ay3o4";
        token_gp_cb[AEvent.subscription_failed_gp_4kh] = "xv1bj1";
        token_gp_cb[AEvent.subscription_gp_ha] = "3ehr9y";
        token_gp_cb[AEvent.subscription_failed_gp_ha] = "82cbcy";
        token_gp_cb[AEvent.unsubscription_gp_ha] = "yp4xg9";
        token_gp_cb[AEvent.unsubscription_failed_gp_ha] = "jnpl4f";
    }

    /// <summary>
    /// Starts the Adjust SDK after Awake, using an app token chosen by the same market test that
    /// Send uses to pick a token table.
    /// </summary>
    private void Start()
    {
        // The market decides which app token the SDK is started with. Bazaar builds and all other
        // builds report under different app tokens.
        string adjustToken = gameManager.network.market == Network.Market.Bazaar ? "YOUR_ADJUST_APP_TOKEN_BAZAAR" : "YOUR_ADJUST_APP_TOKEN";
        Debug.Log("Initializing Adjust width token: " + adjustToken);

        // Configures the SDK for the production environment with Info-level logging.
        AdjustConfig adjustConfig = new AdjustConfig(adjustToken, AdjustEnvironment.Production);
        adjustConfig.setLogLevel(AdjustLogLevel.Info);
        // With buffering off, each tracked event is sent as it happens instead of being batched.
        // Background sending keeps delivery going after the app is minimized, and deferred deep
        // links are opened automatically.
        adjustConfig.setEventBufferingEnabled(false);
        adjustConfig.setSendInBackground(true);
        adjustConfig.setLaunchDeferredDeeplink(true);
        Adjust.start(adjustConfig);
        Adjust.setEnabled(true);
    }

    /// <summary>
    /// Unity calls this with true when the app is paused and false when it resumes. Each state is
    /// forwarded to the SDK's Android pause and resume hooks.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus true maps to OnPause and false to OnResume, so the SDK's session tracking
        // follows the app's foreground state.
        if (pauseStatus)
            AdjustAndroid.OnPause();
        else
            AdjustAndroid.OnResume();
    }

    /// <summary>
    /// Reports a change in the two currencies as up to two sink_source events, one per currency
    /// whose amount changed. Both events share the same activity_source and event_id.
    /// </summary>
    public static void SinkSource(int gemGhange, int keyGhange, string source)
    {
        // With no change in either currency nothing is sent and no event id is consumed.
        if (gemGhange == 0 && keyGhange == 0)
            return;

        Set(AParam.activity_source, source);

        // The event id is a persistent counter raised once per call, not once per event. A call
        // with both currencies changed produces two events with the same id.
        int event_id = PlayerPrefs.GetInt("analytics.event.id", 0) + 1;
        PlayerPrefs.SetInt("analytics.event.id", event_id);
        Set(AParam.event_id, event_id);

        // Gem is handled before key. For gemGhange -5 and keyGhange 2, the first event carries
        // gem, amount 5 and sink, and the second carries key, amount 2 and source.
        if (gemGhange != 0)
        {
            Set(AParam.currency_name, "gem");
            Set(AParam.amount, Mathf.Abs(gemGhange));
            // Negative changes are reported as sink and positive ones as source, with the amount
            // sent as an absolute value.
            Set(AParam.activity_name, gemGhange < 0 ? HParam.sink.ToString() : HParam.source.ToString());
            Send(AEvent.sink_source);
        }

        if (keyGhange != 0)
        {
            // Overwrites the gem values left in data by the previous block, so after a call with
            // both currencies, data still holds the key values.
            Set(AParam.currency_name, "key");
            Set(AParam.amount, Mathf.Abs(keyGhange));
            Set(AParam.activity_name, keyGhange < 0 ? HParam.sink.ToString() : HParam.source.ToString());
            Send(AEvent.sink_source);
        }
    }

    /// <summary>
    /// Stores or replaces a parameter value. A later Set with the same key wins for every event
    /// sent afterwards.
    /// </summary>
    public static void Set(AParam key, string value)
    {
        data[key] = value;
    }

    /// <summary>
    /// Integers are stored as their decimal string, so Set(key, 5) stores "5" and TranslateEvent
    /// compares against strings such as "0".
    /// </summary>
    public static void Set(AParam key, int value)
    {
        data[key] = value.ToString();
    }

    /// <summary>
    /// Converts a raw price to the revenue amount and stores it both in data and in the shared
    /// revenue field used by setRevenue.
    /// </summary>
    public static void SetPrice(AParam key, float value)
    {
        // Float division by 10000: a value of 9900 gives 0.99 and 25000 gives 2.5. The result also
        // replaces the revenue used by the next purchase or subscription event.
        revenue = value / 10000;
        data[key] = revenue.ToString();
    }

    /// <summary>
    /// Builds and tracks one Adjust event. The flow is: translate a story event to its ftue form,
    /// pick a token by market, add the parameters for this event type, then append common progress
    /// values and track. Cases that return inside the switch track nothing, and any exception while
    /// building or tracking is caught and dropped, so callers never see a failure.
    /// </summary>
    public static void Send(AEvent aevent)
    {
        // Translation happens before the token lookup, so an FTUE story event uses the ftue token
        // and the ftue branch of the switch.
        aevent = TranslateEvent(aevent);
        try
        {
            // Picks the token table with the same market test as Start. A missing entry raises
            // KeyNotFoundException, which ends this call inside the try.
            string adjustToken = gameManager.network.market == Network.Market.Bazaar ? token_cb[aevent] : token_gp_cb[aevent];
            AdjustEvent anEvent = new AdjustEvent(adjustToken);

            // In this switch, return means the event type is not reported at all, while break
            // means it is tracked after the common parameters are added.
            switch (aevent)
            {
                case AEvent.app_open:
                    // On the first app_open of an install, flag_first_open is sent through a
                    // nested Send before this event is tracked. OpenCount is then set to 1, so
                    // later opens skip this block.
                    if (OpenCount == 0)
                    {
                        Send(AEvent.flag_first_open);
                        OpenCount++;
                    }
                    anEvent
                        .Add(AParam.general_type, HParam.session)
                        .Add(AParam.general_name, HParam.session_start)
                        .Add(AParam.page_type, HParam.surface)
                        .Add(AParam.page_name, HParam.splash)
                        .Add(AParam.activity_type, HParam.surface)
                        .Add(AParam.activity_name, HParam.app_open);
                    break;
                // The app_start, app_close and app_minimize types return here and produce no
                // tracked event.
                case AEvent.app_start:
                    return;
                case AEvent.app_close:
                    return;
                case AEvent.app_minimize:
                    return;
                case AEvent.tutorial_start:
                    anEvent
            .Add(AParam.page_type, HParam.main_menu)
            .Add(AParam.activity_type, HParam.tutorial)
            .Add(AParam.activity_name, HParam.tutorial_start);
                    break;
                case AEvent.tutorial_step:
                    return;
                case AEvent.tutorial_finish:
                    // Keys passed without a value, such as page_type here, are included the same
                    // way in several other cases below.
                    anEvent
            .Add(AParam.page_type)
            .Add(AParam.page_number)
            .Add(AParam.page_name)
            .Add(AParam.activity_type, HParam.tutorial)
            .Add(AParam.activity_name, HParam.tutorial_finish);
                    break;
                case AEvent.ftue_invite_success:
                    return;
                case AEvent.ftue_invite_failed:
                    return;
                case AEvent.ftue_invite_close:
                    return;
                case AEvent.ftue_story_open:
                    // Several parameters take AParam value_ keys as their second argument, where
                    // other cases pass fixed HParam labels.
                    anEvent
                        .Add(AParam.page_type, HParam.core)
                        .Add(AParam.page_number, AParam.value_dialog_number)
                        .Add(AParam.page_name, AParam.value_story_name)
                        .Add(AParam.item_type, AParam.value_genre)
                        .Add(AParam.item_lvl, AParam.value_chapter_number)
                        .Add(AParam.item_name, AParam.value_story_name)
                        .Add(AParam.activity_type, HParam.ftue)
                        .Add(AParam.activity_name, HParam.ftue_story_open);
                    break;
                case AEvent.ftue_story_load:
                    return;
                case AEvent.ftue_story_end:
                    anEvent
                        .Add(AParam.page_type, HParam.core)
                        .Add(AParam.page_number, AParam.value_dialog_number)
                        .Add(AParam.page_name, AParam.value_story_name)
                        .Add(AParam.item_type, AParam.value_genre)
                        .Add(AParam.item_lvl, AParam.value_chapter_number)
                        .Add(AParam.item_name, AParam.value_story_name)
                        .Add(AParam.activity_type, HParam.ftue)
                        .Add(AParam.activity_name, HParam.ftue_story_end);
                    // Clears the FTUE marker after the event is built, so later story events are
                    // no longer translated to ftue variants.
                    Set(AParam.value_ftue, 0);
                    break;
                case AEvent.ftue_story_back:
                    // Leaving the FTUE story also clears the marker, but this case returns, so
                    // nothing is tracked.
                    Set(AParam.value_ftue, 0);
                    return;
                case AEvent.profile_open:
                    return;
                case AEvent.profile_back:
                    return;
                case AEvent.profile_enter_name:
                    return;
                case AEvent.profile_invite_friend:
                    return;
                case AEvent.profile_writer:
                    return;
                case AEvent.profile_writer_signup:
                    return;
                case AEvent.daily_reward_popup:
                    anEvent
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.daily_reward)
                .Add(AParam.item_type, HParam.reward)
                .Add(AParam.item_lvl)
                .Add(AParam.item_name)
                .Add(AParam.activity_type, HParam.reward)
                .Add(AParam.activity_name, HParam.pop_up);
                    break;
                case AEvent.daily_reward_claim:
                    anEvent
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.daily_reward)
                .Add(AParam.item_type, HParam.reward)
                .Add(AParam.item_lvl)
                .Add(AParam.item_name)
                .Add(AParam.activity_type, HParam.reward)
                .Add(AParam.activity_name, HParam.claim);
                    break;
                case AEvent.daily_reward_back:
                    return;
                case AEvent.sink_source:
                    // sink_source is reported with both the activity_name stored by SinkSource and
                    // a sink_source parameter given the activity_name key.
                    anEvent
                        .Add(AParam.page_type)
                        .Add(AParam.page_number)
                        .Add(AParam.page_name)
                        .Add(AParam.activity_type, HParam.sink_source)
                        .Add(AParam.activity_name)
                        .Add(AParam.activity_source)
                        .Add(AParam.sink_source, AParam.activity_name)
                        .Add(AParam.currency_name)
                        .Add(AParam.amount);
                    break;
                case AEvent.Setting_open:
                    return;
                case AEvent.Setting_back:
                    return;
                case AEvent.Setting_music_on:
                    return;
                case AEvent.Setting_music_off:
                    return;
                case AEvent.Setting_rules:
                    return;
                case AEvent.Setting_support:
                    return;
                case AEvent.Setting_survey:
                    return;
                case AEvent.vitrin_story:
                    anEvent
                        .Add(AParam.page_type, HParam.surface)
                        .Add(AParam.page_name, HParam.main_menu)
                        .Add(AParam.item_type, AParam.value_genre)
                        .Add(AParam.item_lvl, AParam.value_chapter_number)
                        .Add(AParam.item_name, AParam.value_story_name)
                        .Add(AParam.activity_type, HParam.progress)
                        .Add(AParam.activity_name, HParam.open_story_preview);
                    break;
                case AEvent.shop_open:
                    anEvent
                        .Add(AParam.page_type, HParam.surface)
                        .Add(AParam.page_name, HParam.shop)
                        .Add(AParam.page_source)
                        .Add(AParam.activity_type, HParam.shop)
                        .Add(AParam.activity_name, HParam.shop_open);
                    break;
                case AEvent.shop_select_pack:
                    anEvent
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.shop)
                .Add(AParam.page_source)
                .Add(AParam.item_type, HParam.shop)
                .Add(AParam.item_name, AParam.value_pack_name)
                .Add(AParam.activity_type, HParam.shop)
                .Add(AParam.activity_name, HParam.shop_select_pack);
                    break;
                case AEvent.purchase_success:
                    // The first-purchase flag goes out through a nested Send before this purchase
                    // is tracked, while PurchaseCount is still 0.
                    if (PurchaseCount == 0)
                        Send(AEvent.flag_first_purchase);

                    // is_first is computed before PurchaseCount is raised. On the first purchase
                    // the count is 0, so it gives "true", and the count then becomes 1.
                    anEvent
                .Add(AParam.general_type, HParam.monetize)
                .Add(AParam.general_name, HParam.purchase)
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.shop)
                .Add(AParam.page_source)
                .Add(AParam.item_type, HParam.shop)
                .Add(AParam.item_name, AParam.value_pack_name)
                .Add(AParam.activity_type, HParam.shop)
                .Add(AParam.activity_name, HParam.purchase_success)
                .Add(AParam.sku_name)
                .Add(AParam.price)
                .Add(AParam.is_first, PurchaseCount > 0 ? "false" : "true")
                .Add(AParam.revenue)
                .Add(AParam.detail);

                    // Revenue comes from the last SetPrice call and is reported in USD.
                    anEvent.setRevenue(revenue, "USD");
                    // Raised only after the event is built, so the flag check and is_first above
                    // both see the count from before this purchase.
                    PurchaseCount++;
                    break;

                case AEvent.purchase_failed:
                    anEvent
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.shop)
                .Add(AParam.page_source)
                .Add(AParam.item_type, HParam.shop)
                .Add(AParam.item_name, AParam.value_pack_name)
                .Add(AParam.activity_type, HParam.shop)
                .Add(AParam.activity_name, HParam.purchase_failed);
                    break;
                case AEvent.shop_close:
                    return;
                case AEvent.preview_popup:
                    return;
                case AEvent.preview_start:
                    return;
                case AEvent.preview_continue:
                    return;
                case AEvent.preview_reset_popup:
                    return;
                case AEvent.preview_reset_success:
                    return;
                case AEvent.preview_reset_failed:
                    return;
                case AEvent.preview_nextpage:
                    return;
                case AEvent.preview_previusepage:
                    return;
                case AEvent.preview_opinion:
                    return;
                case AEvent.opinion_rate:
                    return;
                case AEvent.opinion_comment:
                    return;
                case AEvent.opinion_confirm:
                    return;
                case AEvent.preview_back:
                    return;
                case AEvent.preview_report_story:
                    return;
                case AEvent.story_load:
                    return;
                case AEvent.story_open:
                    anEvent
                        .Add(AParam.general_type, HParam.progress)
                        .Add(AParam.general_name, HParam.story_start)
                        .Add(AParam.page_type, HParam.core)
                        .Add(AParam.page_number, AParam.value_dialog_number)
                        .Add(AParam.page_name, AParam.value_story_name)
                        .Add(AParam.item_type, AParam.value_genre)
                        .Add(AParam.item_lvl, AParam.value_chapter_number)
                        .Add(AParam.item_name, AParam.value_story_name)
                        .Add(AParam.activity_type, HParam.progress)
                        .Add(AParam.activity_name, HParam.story_open);
                    break;
                case AEvent.story_progress_tap:
                    return;
                case AEvent.story_select:
                    return;
                case AEvent.story_settings_back:
                    return;
                case AEvent.story_choice:
                    return;
                case AEvent.story_hair:
                    return;
                case AEvent.story_body:
                    return;
                case AEvent.story_shop_item_failed:
                    anEvent
                        .Add(AParam.page_type, HParam.core)
                        .Add(AParam.page_number, AParam.value_dialog_number)
                        .Add(AParam.page_name, AParam.value_story_name)
                        .Add(AParam.item_type, AParam.value_story_item)
                        .Add(AParam.item_name, AParam.value_item_name)
                        .Add(AParam.activity_type, HParam.progress)
                        .Add(AParam.activity_name, HParam.story_shop_item_failed);
                    break;
                case AEvent.story_shop_item_success:
                    anEvent
                        .Add(AParam.page_type, HParam.core)
                        .Add(AParam.page_number, AParam.value_dialog_number)
                        .Add(AParam.page_name, AParam.value_story_name)
                        .Add(AParam.item_type, AParam.value_story_item)
                        .Add(AParam.item_name, AParam.value_item_name)
                        .Add(AParam.activity_type, HParam.progress)
                        .Add(AParam.activity_name, HParam.story_shop_item_success);
                    break;
                case AEvent.story_type_name:
                    return;
                case AEvent.story_reward:
                    return;
                case AEvent.story_settings_open:
                    return;
                case AEvent.story_settings_share:
                    return;
                // This case breaks with no type-specific parameters, so it is tracked with the
                // common parameters alone.
                case AEvent.story_settings_music_off:
                    break;
                case AEvent.story_settings_music_on:
                    return;
                case AEvent.story_close:
                    return;
                case AEvent.story_back:
                    return;
                case AEvent.story_end:
                    anEvent
                        .Add(AParam.general_type, HParam.progress)
                        .Add(AParam.general_name, HParam.story_end)
                        .Add(AParam.page_type, HParam.core)
                        .Add(AParam.page_number, AParam.value_dialog_number)
                        .Add(AParam.page_name, AParam.value_story_name)
                        .Add(AParam.item_type, AParam.value_genre)
                        .Add(AParam.item_lvl, AParam.value_chapter_number)
                        .Add(AParam.item_name, AParam.value_story_name)
                        .Add(AParam.activity_type, HParam.progress)
                        .Add(AParam.activity_name, HParam.story_end);
                    break;
                // Same as story_settings_music_off: tracked, but only with the common parameters
                // added after the switch.
                case AEvent.low_currency:
                    break;
                case AEvent.low_currency_shop_success:
                    // Keys without values are mixed with fixed currency labels for the
                    // low-currency shop result.
                    anEvent
                .Add(AParam.page_type)
                .Add(AParam.page_number)
                .Add(AParam.page_name)
                .Add(AParam.page_source)
                .Add(AParam.activity_type, HParam.currency)
                .Add(AParam.activity_name, HParam.low_currency_shop_success);
                    break;
                case AEvent.low_currency_shop_failed:
                    return;
                case AEvent.low_currency_ad:
                    return;
                case AEvent.low_currency_close:
                    return;
                case AEvent.season_rating_popup:
                    return;
                case AEvent.season_rating:
                    return;
                case AEvent.server_error:
                    anEvent
                        .Add(AParam.page_type)
                        .Add(AParam.page_number)
                        .Add(AParam.page_name)
                        .Add(AParam.page_source)
                        .Add(AParam.item_type, HParam.error)
                        .Add(AParam.item_name, AParam.value_error)
                        .Add(AParam.activity_type, HParam.error)
                        .Add(AParam.activity_name, HParam.server_error);
                    break;
                case AEvent.subscription:
                    // Shares revenue and SubscribeCount with subscription_gp_4kh. is_first is read
                    // before the count is raised.
                    anEvent
                .Add(AParam.general_type, HParam.monetize)
                .Add(AParam.general_name, HParam.subscription)
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.shop)
                .Add(AParam.page_source)
                .Add(AParam.activity_type, HParam.shop)
                .Add(AParam.activity_name, HParam.subscription)
                .Add(AParam.sku_name)
                .Add(AParam.price)
                .Add(AParam.is_first, SubscribeCount > 0 ? "false" : "true")
                .Add(AParam.revenue)
                .Add(AParam.detail);
                    anEvent.setRevenue(revenue, "USD");
                    SubscribeCount++;
                    break;
                case AEvent.unsubscription:
                    anEvent
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.shop)
                .Add(AParam.page_source)
                .Add(AParam.activity_type, HParam.shop)
                .Add(AParam.activity_name, HParam.unsubscription);
                    break;


                // Differs from subscription by also sending amount and by using subscription as
                // the activity_type. Non-Bazaar markets are the only ones that can reach it,
                // because token_cb has no entry for it.
                case AEvent.subscription_gp_4kh:
                    anEvent
                .Add(AParam.general_type, HParam.monetize)
                .Add(AParam.general_name, HParam.subscription)
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.shop)
                .Add(AParam.page_source)
                .Add(AParam.activity_type, HParam.subscription)
                .Add(AParam.activity_name, HParam.subscription)
                .Add(AParam.sku_name)
                .Add(AParam.price)
                .Add(AParam.amount)
                .Add(AParam.is_first, SubscribeCount > 0 ? "false" : "true")
                .Add(AParam.revenue)
                .Add(AParam.detail);
                    anEvent.setRevenue(revenue, "USD");
                    SubscribeCount++;
                    break;
                case AEvent.unsubscription_gp_4kh:
                    // Unsubscription here uses unsubscription as both activity_type and
                    // activity_name, unlike the plain unsubscription case, which uses shop as the
                    // type.
                    anEvent
                .Add(AParam.page_type, HParam.surface)
                .Add(AParam.page_name, HParam.shop)
                .Add(AParam.page_source)
                .Add(AParam.activity_type, HParam.unsubscription)
                .Add(AParam.activity_name, HParam.unsubscription);
                    break;





                // The first-open flag carries only a flag type and name, and is sent from inside
                // the app_open case.
                case AEvent.flag_first_open:
                    anEvent
                .Add(AParam.flag_type, HParam.progress)
                .Add(AParam.flag_name, HParam.first_open);
                    break;
                // Sent from purchase_success while PurchaseCount is 0. It carries only a flag type
                // and name, plus the common parameters.
                case AEvent.flag_first_purchase:
                    anEvent
                .Add(AParam.flag_type, HParam.monetize)
                .Add(AParam.flag_name, HParam.first_purchase);
                    break;
                case AEvent.flag_first_ad_finished:
                    return;
                case AEvent.flag_first_chapter_load:
                    return;
                case AEvent.flag_first_book_end:
                    return;
                case AEvent.flag_first_chapter_complete:
                    return;
                case AEvent.flag_5chapter_complete:
                    return;
                case AEvent.flag_10chapter_complete:
                    return;
                case AEvent.flag_15chapter_complete:
                    return;
                case AEvent.flag_20chapter_complete:
                    return;
            }

            // Event types with no case in the switch, such as subscription_gp_ha on non-Bazaar
            // markets, also arrive here and are tracked with the common parameters only.
            if (anEvent != null)
            {
                // Player-progress parameters are added only when a profile exists. Without one,
                // the event is tracked with its type-specific parameters alone.
                if (gameManager.profile != null)
                    anEvent
                        .Add(AParam.player_level, gameManager.profile.Level)
                        .Add(AParam.cur_stage, AParam.value_story_name)
                        .Add(AParam.max_stage, BookManager.TotalOpenedBooks)
                        .Add(AParam.cur_star, AParam.value_chapter_number)
                        .Add(AParam.max_star, BookManager.TotalOpenedChapters)
                        .Add(AParam.currency1_inv, gameManager.profile.Keys)
                        .Add(AParam.currency2_inv, gameManager.profile.Gems)
                        .Add(AParam.session)
                        .Add(AParam.event_id);

                // Hands the finished event to the SDK. With buffering disabled in Start, the event
                // is sent right away.
                Adjust.trackEvent(anEvent);
                // Logs the event type after translation together with a dump of the event's fields
                // and properties, which helps check what was actually reported.
                Debug.Log("Adjust sent: " + aevent + " " + DebugEx.GetStringDebug(anEvent, DebugEx.MemberType.Field | DebugEx.MemberType.Property, 3));
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Maps four story events to their first-time-user variants while the FTUE marker in data is
    /// set, and returns every other event unchanged.
    /// </summary>
    static AEvent TranslateEvent(AEvent aevent)
    {
        // The marker counts as set when the key exists and its string is not "0". After
        // Set(AParam.value_ftue, 1) it holds "1", so story_open becomes ftue_story_open. An absent
        // key or "0" leaves the event unchanged.
        bool ftue = data.ContainsKey(AParam.value_ftue) && data[AParam.value_ftue] != "0";
        switch (aevent)
        {
            case AEvent.story_load: return ftue ? AEvent.ftue_story_load : aevent;
            case AEvent.story_open: return ftue ? AEvent.ftue_story_open : aevent;
            // story_back maps to ftue_story_back, which Send handles by clearing the marker
            // without tracking anything.
            case AEvent.story_back: return ftue ? AEvent.ftue_story_back : aevent;
            case AEvent.story_end: return ftue ? AEvent.ftue_story_end : aevent;
            default: return aevent;
        }
    }

    #endregion
}
