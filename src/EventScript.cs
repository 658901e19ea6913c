/*
 * Plays one scripted event, such as an opening or an ending, as a numbered list of steps read from
 * the EventData resource. Start keeps only the rows whose event_key matches the current place key
 * and stores them by step number. PushDisplay then moves the cursor event_context_no forward one
 * step at a time and acts on each step's kind. Most kinds move on by themselves, at once or after
 * a UniRx timer. TEXT and FULL_TEXT wait until NextEvent is called, and TITLE ends the list by
 * showing the results panel through SetRecode, after which PushDiagnosis and PushTop fill in or
 * open the follow-up panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using UniRx;

/// <summary>
/// イベントの設定
/// </summary>
public class EventScript : MonoBehaviour {

    /* テキストビュー */
    [SerializeField]
    private GameObject Text;

    /* 背景 */
    [SerializeField]
    private GameObject Back;

    [SerializeField]
    private GameObject Back_Amim;

    [SerializeField]
    private GameObject sText;

    [SerializeField]
    private GameObject End;

    [SerializeField]
    private GameObject Recode;

    [SerializeField]
    private GameObject Diagnosis;

    private EventData data;
    /// <summary>
    /// Holds only this event's steps, keyed by step number. If two rows share a number, the first
    /// one in the list is kept and later ones are ignored.
    /// </summary>
    private Dictionary<int, EventData.Param> event_dic = new Dictionary<int, EventData.Param>();

    /// <summary>
    /// Number of the step shown last. It starts at 0, so the first PushDisplay runs step 1.
    /// Stepping stops at the first missing number, so the numbers must run without gaps.
    /// </summary>
    private int event_context_no;

    private GoogleAnalyticsV4 analytics;

    private void Start() {

        // GameObject.Find returns null when no active object has this name, so Start needs an
        // object named "GAv4" in the scene or the following GetComponent call throws.
        analytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        SoundController.GetInstance().StopSE();

        /* XMLからシーン情報を取得 */
        String key = GameData.GetInstance().GetNowPlaceKey();
        // These analytics hits are sent once when the event starts and depend only on the place
        // key. Any other key sends nothing.
        if (key.Equals("ED_BEST")) {
            GameData.GetInstance().SetAchievement("14");
            analytics.LogEvent(new EventHitBuilder().SetEventCategory("Event").SetEventAction("Clear").SetEventLabel("18 EVENT_END_BEST").SetEventValue(1));
        } else if (key.Equals("OP")){
            analytics.LogEvent(new EventHitBuilder().SetEventCategory("Event").SetEventAction("Clear").SetEventLabel("0 EVENT_OP").SetEventValue(1));
        } else if (key.Equals("ED_BAD")) {
            analytics.LogEvent(new EventHitBuilder().SetEventCategory("Event").SetEventAction("Clear").SetEventLabel("17 EVENT_END_BAD").SetEventValue(1));
        }

        this.data = Resources.Load<EventData>("Xml/Data/EventData");
        foreach (EventData.Param tmp in this.data.list) {
            // The key comparison is exact and case-sensitive. With key "OP", only rows whose
            // event_key is "OP" are stored.
            if (tmp.event_key.Equals(key) && !event_dic.ContainsKey(tmp.no)) {
                event_dic.Add(tmp.no,tmp);
            } else {
                /* 何もしない */
            }
        }

        /* 黒画面を追加 */
        GameObject BLACK = (GameObject)Instantiate(Resources.Load("Prefab/BLACK"), Vector3.zero, Quaternion.identity);
        BLACK.name = "BLACK";

        // Moves the cursor from 0 to 1 and runs the first step.
        PushDisplay();

    }

    /// <summary>
    /// Restarts the open animation from time 0 on layer 0 and shows the content of the given step.
    /// The step number is passed in rather than read from the cursor, so a delayed caller shows the
    /// step it scheduled.
    /// </summary>
    private void DisplayText(int no) {

        Animator animator = Text.GetComponent<Animator>();
        animator.Play("Anim_event_text_open", 0, 0);
        Text.GetComponent<Text>().text = event_dic[no].content;

    }

    /// <summary>
    /// Moves on only while the current step is a TEXT or FULL_TEXT step. During timed or
    /// self-advancing steps a call does nothing, so extra taps cannot skip ahead or run a step
    /// twice.
    /// </summary>
    public void NextEvent() {

        if (event_dic.ContainsKey(event_context_no)) {
            if (event_dic[event_context_no].event_content.Equals("TEXT") || event_dic[event_context_no].event_content.Equals("FULL_TEXT")) {
                PushDisplay();
            }
        }

    }

    /// <summary>
    /// If step event_context_no + 1 does not exist, nothing happens and the cursor stays put.
    /// Otherwise the cursor moves first and the step's event_content picks the action. The content
    /// field means something different for each kind: text to show, a sprite name, seconds to wait,
    /// a sound name or a scene string. A kind not listed here moves the cursor and then stops the
    /// list, because neither a timer nor NextEvent moves past it.
    /// </summary>
    public void PushDisplay() {

        if (event_dic.ContainsKey(event_context_no + 1)) {
            event_context_no = event_context_no + 1;
            String content = event_dic[event_context_no].event_content;
            if (content.Equals("FULL_TEXT")) {

                // Makes the text view active again, because a BACK_DELETE step hides it.
                Text.SetActive(true);

                Animator animator = Text.GetComponent<Animator>();
                animator.Play("Anim_event_text_close", 0, 0);

                // The text view first plays its close animation; this step's line is set only
                // after 0.5 s, when the open animation starts again.
                int no = event_context_no;
                Observable.Timer(TimeSpan.FromSeconds(0.5))
                    .Subscribe(_ => {
                        // Uses the step number copied before the timer started, so the line shown
                        // belongs to this step even if the cursor has moved since.
                        DisplayText(no);
                  }).AddTo(this);

            } else if (content.Equals("BACK_DELETE")) {

                // Timeline for BACK_DELETE: the text view closes at once, the background is
                // swapped for the animated one at once, the text view is hidden after 0.5 s, and
                // the next step runs after 3 s.
                Animator animator = Text.GetComponent<Animator>();
                animator.Play("Anim_event_text_close", 0, 0);
                // AddTo(this) disposes the timer when this object is destroyed, so its callback
                // does not run after the object is gone.
                Observable.Timer(TimeSpan.FromSeconds(0.5))
                    .Subscribe(_ => {
                        Text.SetActive(false);
                    }).AddTo(this);

                Back.SetActive(false);
                Back_Amim.SetActive(true);

                Observable.Timer(TimeSpan.FromSeconds(3))
                    .Subscribe(_ => {
                        PushDisplay();
                    }).AddTo(this);

            } else if (content.Equals("TEXT")) {

                // Shows the step's content in the small text box and then waits for NextEvent.
                sText.SetActive(true);
                sText.transform.FindChild("Text").GetComponent<Text>().text = event_dic[event_context_no].content;

            } else if (content.Equals("BLACK")) {

                sText.SetActive(false);

                // Each BLACK step makes a new BLACK overlay. The next step runs 0.3 s later.
                GameObject BLACK = (GameObject)Instantiate(Resources.Load("Prefab/BLACK"), Vector3.zero, Quaternion.identity);
                BLACK.name = "BLACK";

                Observable.Timer(TimeSpan.FromSeconds(0.3))
                    .Subscribe(_ => {
                        PushDisplay();
                    }).AddTo(this);

            } else if (content.Equals("BLACK_IN")) {

                sText.SetActive(false);

                // Waits 2 s before the next step, the same wait as a BLACK_FADE step.
                GameObject BLACK = (GameObject)Instantiate(Resources.Load("Prefab/BLACK_IN_OUT"), Vector3.zero, Quaternion.identity);
                BLACK.name = "BLACK_IN_OUT";

                Observable.Timer(TimeSpan.FromSeconds(2))
                    .Subscribe(_ => {
                        PushDisplay();
                    }).AddTo(this);

            } else if (content.Equals("BLACK_FADE")) {
  
                sText.SetActive(false);

                GameObject BLACK = (GameObject)Instantiate(Resources.Load("Prefab/BLACK_FADE"), Vector3.zero, Quaternion.identity);
                BLACK.name = "BLACK_FADE";

                Observable.Timer(TimeSpan.FromSeconds(2))
                    .Subscribe(_ => {
                        PushDisplay();
                    }).AddTo(this);

            } else if (content.Equals("FULL_IMAGE")) {

                // Looks for the sprite named by the step's content in the first sheet and falls
                // back to the second sheet. For example, a name found only in Background2 makes
                // the first search return null, so Background2 is loaded and searched again. The
                // list then moves on at once.
                Sprite[] sprites = Resources.LoadAll<Sprite>("Background/Background");
                if (null == Array.Find(sprites, sprite => sprite.name.Equals(event_dic[event_context_no].content))) {
                    sprites = Resources.LoadAll<Sprite>("Background/Background2");
                }
                GameObject.Find("FullImgCanvas/Image").GetComponent<Image>().sprite = Array.Find(sprites, sprite => sprite.name.Equals(event_dic[event_context_no].content));
                PushDisplay();

            } else if (content.Equals("DELAY")) {

                // The content is the wait in seconds. It is parsed with the invariant culture, so
                // "1.5" means one and a half seconds whatever the device locale is. Text that is
                // not a number makes float.Parse throw.
                Observable.Timer(TimeSpan.FromSeconds(float.Parse(event_dic[event_context_no].content, CultureInfo.InvariantCulture)))
                    .Subscribe(_ => {
                        PushDisplay();
                    }).AddTo(this);

            } else if (content.Equals("LOAR")) {

                // Stores the content as the next scene string and loads a new scene. PushDisplay
                // is not called again, so the list ends here.
                GameData.GetInstance().SceneString = event_dic[event_context_no].content;
                GlobalObject.LoadLevelWithString("test", "game");

            } else if (content.Equals("PLAY_SE_REPEAT")) {

                // Plays the named sound on the BGM channel at volume 0.7 and moves on at once.
                SoundController.GetInstance().PlayBGMWithVolume(event_dic[event_context_no].content, 0.7f);
                PushDisplay();

            } else if (content.Equals("NEXT_TEXT")) {

                // Like TEXT, but moves on at once, so the text stays on screen while the following
                // steps run.
                sText.SetActive(true);
                sText.transform.FindChild("Text").GetComponent<Text>().text = event_dic[event_context_no].content;
                PushDisplay();

            } else if (content.Equals("PLAY_SE")) {

                SoundController.GetInstance().PlaySEWithVolume(event_dic[event_context_no].content, 1.0f);
                PushDisplay();

            } else if (content.Equals("EVENT")) {

                // EVENT shows the End object and EVENT_END hides it again and brings the
                // background back. Both move on at once.
                End.SetActive(true);
                PushDisplay();

            } else if (content.Equals("EVENT_END")) {

                End.SetActive(false);
                Back.SetActive(true);
                PushDisplay();

            } else if (content.Equals("TITLE")) {

                // This is the only kind that opens the results panel. It does not call
                // PushDisplay, so the step list ends here.
                SetRecode();

            } else if (content.Equals("PREFAB_BLACK")) {

                GameObject BLACK = (GameObject)Instantiate(Resources.Load("Prefab/PREFAB_BLACK"), Vector3.zero, Quaternion.identity);
                BLACK.name = "PREFAB_BLACK";
                PushDisplay();

            }
        }

    }

    /// <summary>
    /// Skips the remaining steps and loads the scene with the lobby scene string, the same way as a
    /// LOAR step.
    /// </summary>
    public void PushOPSkip() {
        GameData.GetInstance().SceneString = "SCENE_LOBBY";
        GlobalObject.LoadLevelWithString("test", "game");
    }

    private void SetRecode() {

        // Adds one to the stored clear count each time a TITLE step is reached and sends the new
        // count to analytics.
        GameData.GetInstance().ClearCount = GameData.GetInstance().ClearCount + 1;
        analytics.LogEvent(new EventHitBuilder().SetEventCategory("GameClear").SetEventAction("ClearCount").SetEventLabel(GameData.GetInstance().ClearCount.ToString()).SetEventValue(1));

        /* ENDの分岐に寄って、取得できるアチーブメントを追加する */
        String key = GameData.GetInstance().GetNowPlaceKey();
        if (key.Equals("ED_BAD")) {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("16");
        } else if (key.Equals("ED_BEST")) {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("17");
        }

        // Uses the device's local hour. For example, 4:59 counts for achievement 19, but 5:00 does
        // not.
        DateTime nowDate = DateTime.Now;
        int time = nowDate.Hour;
        if (0 <= time && time < 5) {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("19");
        }

        // Removes the overlay made by a BLACK_FADE step so that the results panel can be seen.
        UnityEngine.Object.Destroy(GameObject.Find("BLACK_FADE"));

        Back.SetActive(false);
        Text.SetActive(false);

        Recode.SetActive(true);

        Animator animator = GetComponent<Animator>();
        animator.Play("Anim_point", 0, 0);

        // The rate starts at 50 and adds the point value of each achievement that has been earned.
        // Values that are not integers are skipped by the empty catch. For example, earned
        // achievements worth 10 and 15 give 75, shown as "75%".
        int point = 50;
        Dictionary<String, AchievementData.Param> data = GameData.GetInstance().GetAchievementDic();
        foreach (String s in data.Keys) {
            if (GameData.GetInstance().IsAchievement(s)) {
                try {
                    int tmp = int.Parse(data[s].point);
                    point = point + tmp;
                } catch { }
            } else {
                Debug.Log("NOT:" + s);
            }
        }

        analytics.LogEvent(new EventHitBuilder().SetEventCategory("AchievementRate").SetEventAction("Rate").SetEventLabel(point.ToString() + "%").SetEventValue(1));

        Recode.transform.FindChild("Point").GetComponent<Text>().text = (point.ToString() + "%");
        // Only an exact total of 100 gives achievement 18. A total above 100 does not.
        if (point == 100) {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("18");
        }

        // The upper bound of Random.Range is exclusive for integers, so cnt runs from 1 to
        // data.Count. The dictionary keys must therefore be the strings "1" to the count, or the
        // lookup throws.
        int cnt = UnityEngine.Random.Range(1, data.Count + 1);
        Recode.transform.FindChild("Hint").GetComponent<Text>().text = data[cnt.ToString()].hint;


    }

    /// <summary>
    /// Swaps the results panel for the diagnosis panel and fills its three texts from the place
    /// stored in DiagnosisPlace. For a place not listed here all three strings stay empty, so only
    /// the fixed suffixes are shown.
    /// </summary>
    public void PushDiagnosis() {

        Recode.SetActive(false);
        Diagnosis.SetActive(true);

        String place = String.Empty;
        String type = String.Empty;
        String content = String.Empty;
        if (GameData.GetInstance().DiagnosisPlace.Equals("Lobby")) {
            place = "受付";
            type = "臆病";
            content = "こんな危険なところからは一刻も早く脱出しよう！と友人そっちのけで受付を選択したあなたはちょっぴり頼りない人。\r\n一方、人よりも状況判断力に優れており、現実的に生き残る確率が一番高いかも。\r\nまずは初めに見逃しているところがないか確認するために受付に戻る几帳面な名探偵タイプでもあります。";
        } else if (GameData.GetInstance().DiagnosisPlace.Equals("Mortuary")) {
            place = "霊安室";
            type = "直感";
            content = "いきなり危険な香りが漂う霊安室へ向かったあなたは直感力が優れており、また誰よりも勇気があって頼れる人。\r\n一方、直感頼みの行動で周りの人が振り回されてしまうことも。\r\n興味本位で気軽に心霊スポットに行くと痛い目をみるので注意が必要です。";
        } else if (GameData.GetInstance().DiagnosisPlace.Equals("WC")) {
            place = "御手洗";
            type = "慎重";
            content = "まずは細かなところから調査する慎重派のあなた。細部に目を向けることが得意で、見逃しがちな些細な異変にも気づくことができます。\r\n一方、その慎重な性格ゆえに少々大胆さに欠け、物事が思い通りに進まないことも。\r\n細部だけでなく物事の全体を俯瞰してみることを心がけてみては。";
        } else if (GameData.GetInstance().DiagnosisPlace.Equals("ExaminationRoom")) {
            place = "診察室";
            type = "堅実";
            content = "受付、スタッフルームと探索し、残りの一階の部屋である診察室へ向かったあなたは順序立てて行動することが得意な堅実な人。\r\n物事を計画的に進められるので、的確な指示が求められるグループリーダー向き。\r\n一方、予期せぬ出来事には怯んでしまうことも。備えあれば憂いなし、柔軟な思考をもつことが大切です。";
        } else if (GameData.GetInstance().DiagnosisPlace.Equals("HospitalRoom")) {
            place = "病室";
            type = "大胆";
            content = "体力に余裕があるうちに大きな部屋から探索する大胆派のあなた。物事の全体像をつかむことが得意で、何事も要領よくこなすことができます。\r\n一方、その大胆な性格ゆえに少々慎重さに欠け、思わぬトラブルに巻き込まれることも。\r\nじっくり時間をかけて細部にも目を向けることで、見逃していた物事の発見につながるかも。";
        } else if (GameData.GetInstance().DiagnosisPlace.Equals("OpeRoom")) {
            place = "手術室";
            type = "臨機応変";
            content = "自分の身を守るために必要な道具、すなわち武器がありそうな手術室へ向かったあなたは、あらゆる事態を想定して行動できる柔軟な思考の持ち主。\r\nフットワークが軽く、新しい情報や社会の動きにとても敏感な人。\r\n一方、関心の持続性にやや乏しく、飽きっぽいところがあるかもしれません。\r\n一度始めたことは最後までやり遂げるようにすれば、新しい何かが発見できるかも。";
        }

        Diagnosis.transform.FindChild("TypeTitle").GetComponent<Text>().text = place + "から探索を始めたあなたは";
        Diagnosis.transform.FindChild("Type").GetComponent<Text>().text = type + "タイプ";
        Diagnosis.transform.FindChild("Content").GetComponent<Text>().text = content;
    }

    public void PushTop() {
        // SetParent with worldPositionStays false keeps the prefab's local layout inside the
        // canvas instead of its world position.
        GameObject Manager = (GameObject)Instantiate(Resources.Load("Prefab/Title/ShareEDPop"), Vector3.zero, Quaternion.identity);
        Manager.name = "ShareEDPop";
        Manager.transform.SetParent(GameObject.Find("FullImgCanvas").transform, false);
    }

    /// <summary>
    /// Plays the named sound effect at full volume.
    /// </summary>
    public void PlaySE(String se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1.0f);
    }

}
