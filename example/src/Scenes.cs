// The scenes and prefabs the engine would load from the project's assets: the project's own components
// with the serialized fields the code reads, blank placeholders for art.
using System;
using System.Reflection;
using EntryPoint;
using LevelObjects;
using MMO.Client.Unity.Net;
using MMO.Client.Unity.World.Objects;
using Rules;
using UI;
using UI.Battle;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Utils;
using Utils.Joystick;

namespace Example
{
    /// <summary>
    /// Builds each prefab once in Register and hands the Host one builder per scene name. Fields
    /// the fill below cannot make, such as prefab references, listeners and activity, are set by
    /// hand afterwards.
    /// </summary>
    static class Scenes
    {
        /// <summary>
        /// Adds a component, sets the given field/value pairs, then fills every null public or
        /// [SerializeField] field of a Component or GameObject type (arrays: 2) with a child named after
        /// the field. A field of the project's own type takes the nearest such component on the way up
        /// (m_root), any other takes the object's own one (a CharacterController); fields named *Pref*
        /// are prefab references and are set by hand.
        /// </summary>
        static Component Add(GameObject go, Type type, int depth, params object[] set)
        {
            // An existing component is reused, so calling Add on an object that already has the
            // type fills that component instead of adding a second one.
            Component c = go.GetComponent(type) ?? go.AddComponent(type);
            // The set array is read as name/value pairs. They are applied before the fill, and the
            // fill only touches null fields, so values given here are kept.
            for (int i = 0; i < set.Length; i += 2)
            {
                Field(type, (string)set[i]).SetValue(c, set[i + 1]);
            }
            // Walks from the type up through its base classes and stops at the first engine class.
            // An engine type such as Camera is therefore only added, with nothing filled.
            // DeclaredOnly keeps each field from being visited once per subclass.
            for (Type t = type; t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.GetValue(c) == null && !f.Name.Contains("Pref")
                        && (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et)))
                    {
                        // An array field gets two elements: a field m_x gets children "m_x" and
                        // "m_x1".
                        object v = Child(c, f.Name, et, depth);
                        if (f.FieldType.IsArray)
                        {
                            Array a = Array.CreateInstance(et, 2);
                            a.SetValue(v, 0);
                            a.SetValue(Child(c, f.Name + "1", et, depth), 1);
                            v = a;
                        }
                        f.SetValue(c, v);
                    }
                }
            }
            return c;
        }

        static object Child(Component owner, string name, Type type, int depth)
        {
            // bOwn is true for the project's own types, which may reuse a component found up the
            // parent chain and are filled recursively.
            bool bOwn = type.Assembly != typeof(GameObject).Assembly;
            // For a Transform or GameObject type this loop does not run. For an engine component
            // only the owner's own object is checked, because p becomes null after one step. For a
            // project type the owner and every ancestor are checked, nearest first.
            for (Transform p = owner.transform; p != null && !typeof(Transform).IsAssignableFrom(type) && type != typeof(GameObject); p = bOwn ? p.parent : null)
            {
                Component found = p.gameObject.GetComponent(type);
                if (found != null)
                {
                    return found;
                }
            }
            // Nothing suitable was found, so a new child named after the field is made under the
            // owner.
            GameObject go = Obj(name, owner.transform);
            if (type == typeof(GameObject))
            {
                return go;
            }
            // Each recursion lowers depth. Add<T> starts at 3, so a project component four levels
            // down is added bare, with its fields left null.
            return bOwn && depth > 0 ? Add(go, type, depth - 1) : go.AddComponent(type);
        }

        static FieldInfo Field(Type t, string name)
        {
            FieldInfo f = null;
            // GetField with NonPublic does not return private fields of base classes, so the
            // search climbs the hierarchy itself. A name that no class declares runs t out to null
            // and throws a NullReferenceException.
            for (; f == null; t = t.BaseType)
            {
                f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return f;
        }

        static T Add<T>(GameObject go, params object[] set) where T : Component
        {
            return (T)Add(go, typeof(T), 3, set);
        }

        static T Make<T>(string name, Transform parent, params object[] set) where T : Component
        {
            return Add<T>(Obj(name, parent), set);
        }

        static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = new GameObject(name);
            // Passing false keeps the local position given below. A null parent leaves the object
            // at the scene root.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>A prefab's root: built inactive, registered when done.</summary>
        static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static Transform Reg(string path, Component c)
        {
            // The transform is returned so callers can hold the prefab as a Transform reference,
            // as m_laserPrefab and the effect fields take it.
            Host.RegisterAsset(path, c.gameObject);
            return c.transform;
        }

        static void Off(params Component[] cs)
        {
            foreach (Component c in cs)
            {
                c.gameObject.SetActive(false);
            }
        }

        static void Under(Component parent, params Component[] cs)
        {
            foreach (Component c in cs)
            {
                // The fill puts every generated child directly under the component's own object.
                // This re-parents them to build the nesting that the screens show and hide as
                // groups.
                c.transform.SetParent(parent.transform, false);
            }
        }

        static void Place(Component c, float x, float y, float z, float pitch = 0, float yaw = 0)
        {
            c.transform.localPosition = new Vector3(x, y, z);
            c.transform.localRotation = Quaternion.Euler(pitch, yaw, 0);
        }

        /// <summary>Main camera, the entry point and the UI canvas every scene has.</summary>
        static Transform Common()
        {
            // The camera sits at (0, 30, -30) pitched 45 degrees down. Common returns the canvas
            // transform, which is used as the parent of each screen's UI.
            Camera cam = Make<Camera>("Main Camera", null);
            cam.tag = "MainCamera";
            Place(cam, 0, 30, -30, 45);
            Make<AppEntry>("AppEntry", null);
            return Make<Canvas>("Canvas", null).transform;
        }

        static void Stick(Transform canvas, string name, float x)
        {
            // m_strName is set before the fill, so the generated Joystick in m_joystick exists by
            // the next line.
            JoystickPanel panel = Make<JoystickPanel>(name + "Panel", canvas, "m_strName", name);
            Joystick j = panel.m_joystick;
            j.name = name;
            j.m_name = name;
            j.m_bReturn = true;
            // Only the "attack" stick gets a Z border, with threshold 0.5; "move" gets none and a
            // threshold of 0.
            j.m_bZBorder = name == "attack";
            j.m_ZThreshold = j.m_bZBorder ? 0.5f : 0;
            // The two sticks sit at x 200 ("move") and x 1080 ("attack"), both at y 200, each
            // 200×200 with an 80×80 knob.
            Place(j, x, 200, 0);
            ((RectTransform)j.transform).sizeDelta = new Vector2(200, 200);
            ((RectTransform)j.m_stick.transform).sizeDelta = new Vector2(80, 80);
        }

        public static void Register()
        {
            // The explosion prefab carries auto-destruct with OnlyDeactivate set, plus the thread
            // fix on the same object. The players, bullets and interactors below all reuse it as
            // their effect.
            Transform effect = Reg("CFX_Explosion", Add<CFX_ShurikenThreadFix>(Add<CFX_AutoDestructShuriken>(Root("CFX_Explosion"), "OnlyDeactivate", true).gameObject));
            Transform laser = Reg("Laser", Add<Renderer>(Root("Laser")));
            Transform label = Reg("ObjectLable", Add<ObjectLable>(Root("ObjectLable")));
            // The row prefab is used twice: as the final dialog's m_rowPref and, in the Battle
            // scene, as the team list's m_elementPref. Fields containing "Pref" are skipped by the
            // fill, so both are set by hand.
            InGameTeamListElement row = Add<InGameTeamListElement>(Root("InGameTeamListElement"));
            Reg("InGameTeamListElement", row);
            GameFinalDlg final = Add<GameFinalDlg>(Root("GameFinalDlg"), "m_rowPref", row);
            Reg("GameFinalDlg", final);

            VehicleListElement element = Add<VehicleListElement>(Root("VehicleListElement"));
            // The list element's first and end markers start inactive.
            Off(element.m_firstElement, element.m_endElement);
            Reg("VehicleListElement", element);

            OptionsDlg options = Add<OptionsDlg>(Root("OptionsDlg"));
            // The dropdowns are wired to the dialog's handlers here, because the fill makes the
            // objects but adds no listeners.
            options.m_regionList.onValueChanged.AddListener(options.OnSelectRegion);
            options.m_renderQualityList.onValueChanged.AddListener(options.OnSelectRenderQuality);
            options.m_soundList.onValueChanged.AddListener(options.OnSelectSound);
            // optionsPref becomes m_optionsDlgPref in both the Start and SelectCharacter scenes.
            Transform optionsPref = Reg("OptionsDlg", options);

            foreach (string name in new[] { "Player_Module", "ForeignPlayer" })
            {
                GameObject go = Root(name);
                // The engine components go on first, so the Player or ForeignPlayer fill finds
                // them on this object instead of making child objects for them.
                Add<CharacterController>(go);
                Add<AudioSource>(go);
                object[] set = { "m_explosionEffect", effect, "m_audioIdle", new AudioClip(), "m_audioMove", new AudioClip() };
                if (name == "ForeignPlayer")
                {
                    // The label anchor sits 3 units above the tank.
                    Place(Add<ForeignPlayer>(go, set).m_uiLableAnchore, 0, 3, 0);
                    // m_uiViewPrefab contains "Pref", so the fill leaves it null. Field sets it
                    // and also reaches a non-public or inherited field.
                    Field(typeof(ForeignPlayer), "m_uiViewPrefab").SetValue(go.GetComponent<ForeignPlayer>(), label.GetComponent<ObjectLable>());
                }
                else
                {
                    Player p = Add<Player>(go, set);
                    p.m_laserPrefab = laser;
                    // The server turns team 2's tank round at its spawn, so both pivots sit behind the tank.
                    Place(p.m_cameraPivotTeam1, 0, 25, -20, 50);
                    Place(p.m_cameraPivotTeam2, 0, 25, -20, 50);
                }
                // RegisterAsset is called directly because Reg takes a component, and this root
                // carries several.
                Host.RegisterAsset(name, go);
            }

            // One tank prefab is built per vehicle record, registered under "Vehicles/" plus the
            // record's prefab name.
            foreach (StaticData.vehicle v in StaticDb.Instance.vehicle.Values)
            {
                TankView tank = Add<TankView>(Root(v.prefab.Value));
                Place(tank.m_cannon, 0, 1, 0);
                // The bullet spawn is moved under the cannon and placed 2 units in front of it, so
                // it follows the cannon's turn.
                tank.m_bulletSpawn.SetParent(tank.m_cannon, false);
                Place(tank.m_bulletSpawn, 0, 0, 2);
                tank.m_bodyRenderer.material = new Material();
                Obj("exhaust", tank.transform).AddComponent<ParticleSystem>();
                Reg("Vehicles/" + v.prefab.Value, tank);
            }
            // One prefab is built per bullet record, registered under "Bullets/" plus its name;
            // its mine beep view starts inactive.
            foreach (StaticData.bullet b in StaticDb.Instance.bullet.Values)
            {
                GameObject go = Root(b.name.Value);
                Add<AudioSource>(go);
                Add<ObjectInPool>(go);
                Bullet bullet = Add<Bullet>(go, "m_explosionEffect", effect, "m_hitExplosionEffect", effect);
                Off(bullet.m_mineBipBipView);
                Reg("Bullets/" + b.name.Value, bullet);
            }
            foreach (StaticData.interactor r in StaticDb.Instance.interactor.Values)
            {
                // The "shield" record gets ShieldInteractorView and every other record gets
                // InteractorView. The type is chosen at run time, so the non-generic Add is used
                // with the same depth of 3.
                Type type = r.name.Value == "shield" ? typeof(ShieldInteractorView) : typeof(InteractorView);
                Reg("Interactors/" + r.name.Value, Add(Root(r.name.Value), type, 3, "m_effect", effect));
            }

            Host.RegisterScene("Start", () =>
            {
                StartScreen s = Make<StartScreen>("StartScreen", Common(), "m_optionsDlgPref", optionsPref);
                // These calls nest the form fields under their panels, and the panels under the
                // start and connecting states.
                Under(s.m_input, s.m_login, s.m_password, s.m_invalidLogin);
                Under(s.m_registrationForm, s.m_regLogin, s.m_regPassword, s.m_regPasswordCopy, s.m_errorEmail, s.m_errorPassword);
                Under(s.m_message, s.m_messageText);
                Under(s.m_startState, s.m_enterForm, s.m_input, s.m_registrationForm);
                Under(s.m_connectingState, s.m_login2Gc, s.m_login2Pg, s.m_login2Reseption);
                // These parts start inactive, leaving the start state and its enter form showing.
                Off(s.m_connectingState, s.m_input, s.m_registrationForm, s.m_message, s.m_errorGc, s.m_errorPg, s.m_errorPassword);
            });

            Host.RegisterScene("SelectCharacter", () =>
            {
                SelectCharacterScreen s = Make<SelectCharacterScreen>("SelectCharacterScreen", Common(), "m_optionsDlgPref", optionsPref);
                VehicleList list = s.m_vehicleList;
                list.m_elementPrefab = element;
                // The scroll rect's content is set to the list's content object. The 300-wide grid
                // cell is what Start.Layout reads to space the cards.
                list.m_rect.content = list.m_content;
                list.m_content.gameObject.AddComponent<GridLayoutGroup>().cellSize = new Vector2(300, 300);
                list.gameObject.AddComponent<AudioSource>();
                Add<BuyCoinsDlg>(s.m_buyGoldsDlg.gameObject);
                s.m_showAds.gameObject.AddComponent<Image>();
                Add<Button>(Make<SharedBtn>("SharedBtn", s.transform).gameObject);
                // Boxes are numbered from 1: thimble 0 calls OnSelect(1). iBox is copied inside
                // the loop so each listener keeps its own number rather than the loop variable's
                // final value.
                for (int i = 0; i < s.m_buyTankDlg.m_thimble.Length; i++)
                {
                    int iBox = i + 1;
                    // A UnityEvent is not a Component, so the fill leaves onClick null; it is
                    // supplied here so AddListener has an event to add to.
                    Thimble t = Add<Thimble>(s.m_buyTankDlg.m_thimble[i].gameObject, "onClick", new UnityEvent());
                    t.onClick.AddListener(() => s.m_buyTankDlg.OnSelect(iBox));
                }
                Off(s.m_buyTankDlg, s.m_rewardDlg, s.m_changeNameDlg, s.m_buyGoldsDlg);
            });

            Host.RegisterScene("SaleRoom", () => Make<SaleRoomScreen>("SaleRoomScreen", Common()));
            Host.RegisterScene("Lobby", () =>
            {
                Common();
                // The Lobby component sits at the scene root, not under the canvas.
                Make<Lobby>("Lobby", null);
            });

            Host.RegisterScene("Battle", () =>
            {
                Transform canvas = Common();
                BattleUi ui = Make<BattleUi>("BattleUi", canvas, "m_finalDlgPref", final);
                ui.m_teamListDlg.m_elementPref = row;
                // The battle menu, the team list and the second team-list state start inactive.
                Off(ui.m_battleMenu, ui.m_teamListDlg, ui.m_teamListStates[1]);
                Stick(canvas, "move", 200);
                Stick(canvas, "attack", 1080);
                DestroyBase rules = Make<DestroyBase>("Rules", null, "m_canvas", canvas.GetComponent<Canvas>());
                // The red flag is team 1 at z -60 and the blue flag is team 2 at z 60. The loop
                // below puts a friend-visible base mark under each flag with the matching team id.
                rules.m_redFlag.m_iId = 1;
                rules.m_blueFlag.m_iId = 2;
                Place(rules.m_redFlag, 0, 0, -60);
                Place(rules.m_blueFlag, 0, 0, 60);
                for (int i = 1; i <= 2; i++)
                {
                    Make<TeamVisibleChange>("OwnBaseMark" + i, (i == 1 ? rules.m_redFlag : rules.m_blueFlag).transform, "m_iTeamId", i, "m_bVisibleIfFriend", true);
                }
                // The pickup has id 3 and spins through its yangle of 90.
                Add<ConstRotation>(Make<Destroyable>("Pickup", null, "m_iId", 3).gameObject, "yangle", 90f);
                Make<LightingArea>("LightingArea", null, "m_fRadius", 30f, "m_color", Color.white, "m_fChangeTime", 1f);
                Add<RadarCamera>(Make<Camera>("RadarCamera", null).gameObject);
            });
        }
    }
}
