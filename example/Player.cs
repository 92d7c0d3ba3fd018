// The start (program): the main scene of the client, the scene data of each game scene (what the scenes
// that aren't written would hold and the logic needs), and the typed commands.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Aptitude;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public class Player
    {
        /// <summary>
        /// Wait reads this on every pass, so a wait ends early once the application is quitting.
        /// </summary>
        public bool Quitting { get { return Application.isQuitting; } }

        /// <summary>The main scene's roots, wired as the scene wires them, then woken together.</summary>
        public void Build()
        {
            // Hover, Click and Show build their pointer events from EventSystem.current, which
            // this object supplies.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
            var camera = new GameObject("Main Camera");
            // The camera and canvas stay inactive while their components are added and wired, so
            // those components' Awake calls wait until the roots are switched on at the end.
            camera.SetActive(false);
            GameController controller = camera.AddComponent<GameController>();
            // With both flags on, RoundScreen prints claim and cancel slips whenever the
            // controller's printTicket is also on.
            controller.printClaimTicket = true;
            controller.printCancelTicket = true;
            camera.AddComponent<SFSConnect>();
            var canvas = new GameObject("Canvas");
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            UIManager ui = canvas.AddComponent<UIManager>();

            // The login, lobby and loader panels become children of the front panel.
            foreach (Component panel in new Component[] { ui.loginPanel, ui.lobbyPanel, ui.loaderPanel })
                panel.transform.SetParent(ui.frontPanel.transform);
            Lobby(ui.lobbyPanel);
            ui.header.exitBtn.onClick.AddListener(ui.CloseGame);
            // The login panel's exit button is made here as a new child named exitBtn, while the
            // header's exit and minimise buttons already exist on ui.header.
            Make<Button>(ui.loginPanel.transform, "exitBtn").onClick.AddListener(ui.CloseGame);
            ui.header.minBtn.onClick.AddListener(ui.OnMinimizeButtonClick);
            foreach (Component part in new Component[] { ui.popupManager.alertTxt, ui.popupManager.alertOk })
                part.transform.SetParent(ui.popupManager.alertPopup.transform);
            // The alert's OK button only hides the popup.
            ui.popupManager.alertOk.onClick.AddListener(() => ui.popupManager.alertPopup.SetActive(false));
            ui.passwordChangePanel.AddComponent<PasswordDialog>();
            // The password dialog, the update panel and the bulletin board start hidden.
            ui.passwordChangePanel.SetActive(false);
            ui.updatePanel.gameObject.SetActive(false);
            ui.bulletinBoardPanel.SetActive(false);
            // The retry and network-error panels each get one label child with their fixed text.
            Label(ui.retryConnectionPanel, "Connecting to the server...");
            Label(ui.networkErrorPanel, "Network error: unable to reach the server");
            // Every scene loaded after this point goes to GameScene with its first root object, so
            // a game scene's first root must carry the game behaviour.
            SceneManager.sceneLoaded += (scene, mode) => GameScene(scene.GetRootGameObjects()[0]);

            // Activating the camera first wakes its GameController and SFSConnect before the
            // canvas's UIManager wakes.
            camera.SetActive(true);
            canvas.SetActive(true);
        }

        /// <summary>
        /// Adds a child named label with a Text showing the given string, and returns that Text.
        /// </summary>
        static Text Label(GameObject parent, string text)
        {
            var label = new GameObject("label").AddComponent<Text>();
            label.transform.SetParent(parent.transform);
            label.text = text;
            return label;
        }

        /// <summary>
        /// Creates an empty child with the given name under parent and returns the component of
        /// type T added to it.
        /// </summary>
        static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        /// <summary>Two game tabs (the lobby opens tab 1) holding the game buttons, named after their rooms.</summary>
        static void Lobby(LobbyController lobby)
        {
            // Each inner array holds one tab's rooms; every game button is named after its room,
            // so a typed command such as click JJ1 reaches it by name.
            string[][] tabs = { new[] { "JJ1", "SC1", "FC1", "SYVOLOR" }, new[] { "TC1", "STW1", "AB1" } };
            string[] titles = { "CARD GAMES", "NUMBER GAMES" };
            lobby.gameTabs = new GameTab[tabs.Length];
            foreach (int i in Enumerable.Range(0, tabs.Length))
            {
                // Tab i gets an Image and a Button, then is found again by name so its GameTab can
                // be added.
                Child<Image>(lobby.transform, "Tab" + i).gameObject.AddComponent<Button>();
                GameTab tab = lobby.transform.Find("Tab" + i).gameObject.AddComponent<GameTab>();
                tab.titleTxt.text = titles[i];
                lobby.gameTabs[i] = tab;
                foreach (string room in tabs[i])
                {
                    Button game = Child<Image>(tab.tab.transform, room).gameObject.AddComponent<Button>();
                    game.gameObject.AddComponent<GameIcon>();
                    Label(game.gameObject, room);
                    // The foreach variable is new on each pass, so every button's listener joins
                    // its own room.
                    game.onClick.AddListener(() => SFSConnect.Instance.JoinRoom(room));
                }
            }
            // Collects every child of each tab's tab transform, tab 0 first, so with the rooms
            // above the list starts JJ1, SC1, FC1, SYVOLOR and ends TC1, STW1, AB1.
            lobby.gameButtons = lobby.gameTabs.SelectMany(t => t.tab.transform.Cast<Transform>().Select(c => c.gameObject)).ToArray();
        }

        /// <summary>What a game's scene holds that its logic needs: named seats and groups, tabs, random-bet
        /// buttons, the info boxes' texts and the inspector values.</summary>
        static void GameScene(GameObject root)
        {
            // Every behaviour in the scene, inactive ones included, that has a public field named
            // currentpageNumber is set to page 1 through reflection.
            foreach (var panel in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                var page = panel.GetType().GetField("currentpageNumber");
                if (page != null) page.SetValue(panel, 1);
            }
            // The game behaviour is the root's component whose type name equals the root's name;
            // First throws when none matches.
            var game = root.GetComponents<MonoBehaviour>().First(c => c.GetType().Name == root.name);
            // gameName drops the first four characters of the root's name, so a root named GameTC
            // gives TC; the game type needs a public gameName field.
            game.GetType().GetField("gameName").SetValue(game, root.name.Substring(4));
            switch (game)
            {
                case GameTC tc: SceneTC(tc); break;
                case GameJJ jj:
                    // Three ranks by four suits give 12 seats named 00 to 23; rows get row true
                    // with tab set to the suit, columns get row false with tab set to the rank.
                    jj.betButton = Seats<Button_JJ>(jj.betBtnContainer, 3, 4);
                    jj.rowButton = Enumerable.Range(0, 4).Select(suit => Group<GroupBtn_JJ>(jj.transform, "Row" + suit, true, suit)).ToArray();
                    jj.columnButton = Enumerable.Range(0, 3).Select(rank => Group<GroupBtn_JJ>(jj.transform, "Col" + rank, false, rank)).ToArray();
                    // Two random buttons, Random3 and Random6, each told how many seats they
                    // cover.
                    foreach (int n in new[] { 3, 6 })
                        Make<RandomButton_JJ>(jj.transform, "Random" + n).totalButtons = n;
                    break;
                case SC1.GameSC sc:
                    // SC has 16 seats named 00 to 33, with four rows and four columns; its random
                    // buttons Random4 to Random10 are plain Buttons with no random behaviour
                    // added.
                    sc.betButton = Seats<SC1.Button_SC>(sc.betBtnContainer, 4, 4);
                    sc.rowButton = Enumerable.Range(0, 4).Select(suit => Group<SC1.GroupBtn_SC>(sc.transform, "Row" + suit, true, suit)).ToArray();
                    sc.columnButton = Enumerable.Range(0, 4).Select(rank => Group<SC1.GroupBtn_SC>(sc.transform, "Col" + rank, false, rank)).ToArray();
                    sc.randButton = new[] { 4, 6, 8, 10 }.Select(n => Make<Button>(sc.transform, "Random" + n)).ToArray();
                    sc.gameIDMark = "SC";
                    break;
                case GameDC_AB ab:
                    // RandomButton adds RandomButton_DC_AB here and casts it to RandomButton_TC,
                    // so that type must derive from RandomButton_TC.
                    ab.leftRandomButton = new[] { 5, 10, 20 }.Select(n => RandomButton(ab.transform, "Random" + n, n, typeof(RandomButton_DC_AB))).ToArray();
                    // Ten row groups R0 to R9 and ten column groups C0 to C9, each with a chip
                    // image child and a total text child.
                    for (int d = 0; d < 10; d++)
                        foreach (bool row in new[] { true, false })
                        {
                            var group = Child<Image>(ab.transform, (row ? "R" : "C") + d).gameObject;
                            group.AddComponent<Button>();
                            Child<Image>(group.transform, "chip");
                            Child<Text>(group.transform, "total");
                            // The group behaviour is added last, after its Button and both
                            // children exist.
                            group.AddComponent<GroupBtn_DC_AB>().rowBtn = row;
                        }
                    // The plain and R info boxes get the text children that Button_TC fills on
                    // hover.
                    InfoBox(ab.betSlotInfoPrefab, "NumberTxt", "PlayForTxt", "WinTxt");
                    InfoBox(ab.betSlotInfoRPrefab, "NumberTxt", "PlayForTxt", "WinTxt");
                    InfoBox(ab.totalPlayInfoPrefab, "WinTxt");
                    InfoBox(ab.totalPlayInfoRPrefab, "WinTxt");
                    ab.insuffBalanceBox.SetActive(false);
                    ab.insuffBalanceBoxR.SetActive(false);
                    break;
            }
        }

        /// <summary>A button of the scene: an Image, a Button and the given behaviour.</summary>
        static T Make<T>(Transform parent, string name) where T : Component
        {
            Button button = Child<Image>(parent, name).gameObject.AddComponent<Button>();
            // A request for Button returns the button itself; any other T is added beside the
            // Image and Button, so it always sits on a clickable object. The cast through
            // Component is what turns a Button into the generic T.
            return typeof(T) == typeof(Button) ? (T)(Component)button : button.gameObject.AddComponent<T>();
        }

        /// <summary>The children an info box prefab holds: NumberTxt, PlayForTxt and WinTxt.</summary>
        static void InfoBox(GameObject prefab, params string[] texts)
        {
            foreach (string text in texts) Child<Text>(prefab.transform, text);
        }

        static void SceneTC(GameTC tc)
        {
            var tabs = tc.tripleTabManager;
            // The triple tab manager gets ten tabs, Tab0 to Tab9, and ten matching buttons,
            // TabBtn0 to TabBtn9; the tabs are plain objects moved under the manager.
            tabs.tabs = Enumerable.Range(0, 10).Select(i => new GameObject("Tab" + i)).ToArray();
            tabs.tabButtons = Enumerable.Range(0, 10).Select(i => Make<Button>(tabs.transform, "TabBtn" + i)).ToArray();
            foreach (var tab in tabs.tabs) tab.transform.SetParent(tabs.transform);
            // Left and right random buttons for 5, 10 and 20 seats, named Left5 to Right20.
            tc.leftRandomButton = new[] { 5, 10, 20 }.Select(n => RandomButton(tc.transform, "Left" + n, n)).ToArray();
            tc.rightRandomButton = new[] { 5, 10, 20 }.Select(n => RandomButton(tc.transform, "Right" + n, n)).ToArray();
            foreach (var section in new[] { GroupBtn_TC.Section.DOUBLE, GroupBtn_TC.Section.TRIPLE })
            {
                // Each section gets a container named after its enum value, DOUBLEGroups and
                // TRIPLEGroups, holding R0 to R9 and C0 to C9: 40 group buttons in all.
                var groups = new GameObject(section + "Groups").transform;
                groups.SetParent(tc.transform);
                for (int d = 0; d < 10; d++)
                    foreach (bool row in new[] { true, false })
                    {
                        var group = Make<GroupBtn_TC>(groups, (row ? "R" : "C") + d);
                        group.rowBtn = row;
                        group.section = section;
                    }
            }
            InfoBox(tc.betSlotInfoPrefab, "NumberTxt", "PlayForTxt", "WinTxt");
            InfoBox(tc.betSlotInfoRPrefab, "NumberTxt", "PlayForTxt", "WinTxt");
            InfoBox(tc.totalPlayInfoPrefab, "WinTxt");
            InfoBox(tc.totalPlayInfoRPrefab, "WinTxt");
            tc.insuffBalanceBox.SetActive(false);
            tc.insuffBalanceBoxR.SetActive(false);
        }

        static Button RandomButton(Transform parent, string name, int seats, Type type = null)
        {
            Button button = Make<Button>(parent, name);
            // type defaults to RandomButton_TC; any type passed in is cast to RandomButton_TC, so
            // it must derive from it.
            var random = (RandomButton_TC)button.gameObject.AddComponent(type ?? typeof(RandomButton_TC));
            random.totalButtons = seats;
            return button;
        }

        /// <summary>The card seats, named by their codes (rank digit, suit digit).</summary>
        static T[] Seats<T>(Transform container, int ranks, int suits) where T : Component
        {
            // Seat i is named by i / suits followed by i % suits, and the empty string makes the +
            // a text join, not a sum. With 3 ranks and 4 suits, seat 7 is named 13.
            return Enumerable.Range(0, ranks * suits).Select(i => Child<Image>(container, i / suits + "" + i % suits).gameObject.AddComponent<T>()).ToArray();
        }

        static T Group<T>(Transform parent, string name, bool row, int tab) where T : Component
        {
            T group = Child<Image>(parent, name).gameObject.AddComponent<T>();
            // T needs public fields named row and tab of matching types, or the reflection call
            // fails.
            typeof(T).GetField("row").SetValue(group, row);
            typeof(T).GetField("tab").SetValue(group, tab);
            return group;
        }

        public void Frame()
        {
            // Runs exactly one Engine.Step and returns, with no sleep, unlike Wait.
            Engine.Step();
        }

        /// <summary>Runs frames for the given real seconds.</summary>
        public void Wait(double seconds)
        {
            // The deadline is wall-clock time, so the number of steps depends on how long each
            // step takes plus the 15 ms sleep.
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until && !Quitting)
            {
                Engine.Step();
                Thread.Sleep(15);
            }
        }

        public void Quit()
        {
            Engine.Quit();
        }

        public string Do(string line)
        {
            // At most three parts: the command, a name, and the rest of the line kept whole, so
            // type user john smith puts john smith into the field named user.
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            string name = words.Length > 1 ? words[1] : null;
            try
            {
                switch (words[0])
                {
                    // A blank line does nothing.
                    case "": return "";
                    // click NAME right sends a right-button click; any other third word sends a
                    // left click.
                    case "click": return Click(name, words.Length > 2 && words[2] == "right");
                    case "hover": return Hover(name);
                    case "type":
                        InputField field = Find(name).GetComponent<InputField>();
                        // A locked field is reported and left unchanged.
                        if (!field.interactable) return name + " is not editable";
                        field.text = words.Length > 2 ? words[2] : "";
                        field.Select();
                        // Setting text does not raise onEndEdit, so it is invoked here by hand;
                        // for a Button_TC amount field this is what sends the typed bet.
                        field.onEndEdit.Invoke(field.text);
                        return "";
                    case "key":
                        Input.PressKey(name);
                        // As after clicks and hovers, frames run for 0.1 s after the key before Do
                        // returns.
                        Wait(0.1);
                        return "";
                    case "wait":
                        // The number is parsed with the invariant culture, so wait 1.5 means one
                        // and a half seconds whatever the machine's locale.
                        Wait(double.Parse(name, System.Globalization.CultureInfo.InvariantCulture));
                        return "";
                    case "show": return Show(name);
                    case "quit":
                        Application.Quit();
                        return "";
                }
                // Any other first word comes back as unknown.
                return "unknown command: " + words[0];
            }
            catch (NullReferenceException)
            {
                // Find returns null for a name that matches no active object, and the first use of
                // that null lands here, so every command reports a missing target the same way.
                return "no " + name + " on the screen";
            }
        }

        static GameObject Find(string name)
        {
            // GameObject.Find only sees active objects, so hidden panels and their children cannot
            // be targeted.
            return GameObject.Find(name);
        }

        /// <summary>As with a mouse, the pointer moves onto the target before it clicks.</summary>
        string Click(string name, bool right)
        {
            GameObject target = Find(name);
            // The pointer enters the target first unless it is already there, so enter and exit
            // handlers fire as they would for a real mouse.
            if (target != hovered) Hover(name);
            var click = new PointerEventData(EventSystem.current) { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
            // Clicks reach only the handlers on the target itself, not its parents; a Button there
            // raises its onClick, and a Button_TC places or undoes a bet.
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
                handler.OnPointerClick(click);
            Wait(0.1);
            return "";
        }

        /// <summary>
        /// The object the pointer is over, kept between commands so the next hover can send it the
        /// exit event.
        /// </summary>
        GameObject hovered;

        /// <summary>The pointer moves onto NAME, leaving what it was over.</summary>
        string Hover(string name)
        {
            var pointer = new PointerEventData(EventSystem.current);
            // Unity's bool test on an object is false once it is destroyed, so a hovered object
            // removed by a scene change gets no exit event.
            if (hovered)
                foreach (IPointerExitHandler handler in hovered.GetComponents<IPointerExitHandler>())
                    handler.OnPointerExit(pointer);
            hovered = Find(name);
            foreach (IPointerEnterHandler handler in hovered.GetComponents<IPointerEnterHandler>())
                handler.OnPointerEnter(pointer);
            Wait(0.1);
            return "";
        }

        /// <summary>The screen as text: the active texts, input fields and toggles, under NAME if given.</summary>
        static string Show(string name)
        {
            var screen = new StringBuilder();
            // selected names the UI object that has focus, such as the field last typed into.
            GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            if (name == null && selected != null)
                screen.AppendLine("selected: " + selected.name);
            // Without a name, the whole scene's active components are listed; with a name, only
            // those under that object.
            foreach (var c in name == null ? UnityEngine.Object.FindObjectsOfType<Component>() : Find(name).GetComponentsInChildren<Component>())
            {
                // Each line is labelled parent/name, or just name for a root.
                string path = c.transform.parent == null ? c.name : c.transform.parent.name + "/" + c.name;
                // Texts show when enabled and not empty; input fields always show under a name,
                // but on the whole screen only when filled; toggles always show; buttons show only
                // under a name. The first matching branch wins.
                if (c is Text t && t.enabled && t.text != "")
                    screen.AppendLine(path + ": " + t.text);
                else if (c is InputField f && (name != null || f.text != ""))
                    screen.AppendLine(path + ": [" + f.text + "]" + (f.interactable ? "" : " (locked)"));
                else if (c is Toggle g)
                    screen.AppendLine(path + ": " + (g.isOn ? "on" : "off") + (g.interactable ? "" : " (locked)"));
                else if (name != null && c is Button b)
                    screen.AppendLine(path + ": button" + (b.interactable ? "" : " (disabled)"));
            }
            // TrimEnd drops the last line break, so an empty screen gives an empty string.
            return screen.ToString().TrimEnd();
        }
    }
}
