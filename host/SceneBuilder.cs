/*
 * Builds the game scene from code when it loads. Build stores the settings, clears the system
 * registry, then creates the camera, the event system, one object per system component, the world
 * and the interface, with the Loader last. Configure overwrites each component from the settings
 * entry named after its type and gives empty sprite, sound and texture fields named placeholders.
 * Set and Get reach fields by name through the base-type chain and throw when a name is missing,
 * so a renamed field fails the build. Fill creates an element for each empty serialized interface
 * field of a view, nests and hides it per the tables above and wires buttons per Clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using com.RalleVel;
using com.RalleVel.RabbitsVsMutants;
using EZCameraShake;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds what the game scene would hold: an object per system and view with its component, the
    /// camera, the event system, the world slots, the prefabs that components instantiate, and the
    /// interface, with its buttons wired as the scene wires them. Values come from the settings file.
    /// </summary>
    static class SceneBuilder
    {
        /// <summary>
        /// Instance fields of any visibility declared on one type only; Set, Get and Placeholders
        /// walk BaseType themselves to reach inherited fields, while Fill looks only at the view's
        /// own type.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Elements that a field prefix puts under another element than the view's first panel
        /// ("" for the view itself).</summary>
        static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
        {
            ["MissionPanel._missionReadyButton"] = "",
            ["MissionPanel._missionReady"] = "_missionReadyButton",
            ["MissionPanel._missionLocked"] = "_missionLockedPanel",
            ["TutorialView._tutorialImagesPanel"] = "_tutorialPanel",
            ["TutorialView._handTutorial"] = "_tutorialPanel",
            ["TutorialView._stepImage"] = "_tutorialImagesPanel",
            ["ConfirmResetView._treasureImage"] = "_treasureButton",
            ["UpgradeView._friendsPanel"] = "_upgradePanel",
            ["PowerUpsView._moneyMultiply"] = "_moneyMultiplyPanel",
            ["PurchaseFriendView._treasure1Image"] = "_treasure1Button",
            ["PurchaseFriendView._treasure2Image"] = "_treasure2Button",
            ["PurchaseFriendView._treasure3Image"] = "_treasure3Button",
            ["FriendTreasuresPanel._treasure1Image"] = "_treasure1Button",
            ["FriendTreasuresPanel._treasure2Image"] = "_treasure2Button",
            ["FriendTreasuresPanel._treasure3Image"] = "_treasure3Button",
        };

        /// <summary>Elements shown only when the code shows them; every other panel is hidden too.</summary>
        static readonly HashSet<string> Hidden = new HashSet<string>
        {
            "_continueButton", "_treasureButton", "_rewardSlider", "_missionReadyButton", "_adquiredFriendText",
            "_treasure1Button", "_treasure2Button", "_treasure3Button",
        };

        /// <summary>
        /// Panels that stay active; Fill hides every other field ending in Panel.
        /// </summary>
        static readonly HashSet<string> Shown = new HashSet<string> { "_friendsPanel", "_tutorialImagesPanel" };

        /// <summary>Button names where the field name alone would repeat another button's.</summary>
        static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            ["UpgradeView._purchaseFriendButton"] = "BuyHelper",
            ["PurchaseFriendView._purchaseFriendButton"] = "Buy",
            ["TreasuresView._resetButton"] = "TimeTravel",
            ["ConfirmResetView._closeButton"] = "CloseReset",
            ["ConfirmResetView._treasureButton"] = "TreasureInfo",
            ["UpgradeFriendPanel._upgradeButton"] = "UpgradeHelper",
            ["PurchaseFriendPanel._friendButton"] = "Helper",
            ["MissionPanel._missionReadyButton"] = "Claim",
            ["ConfirmVideoView._onConfirmButton"] = "Confirm",
            ["ConfirmVideoView._onCancelButton"] = "Skip",
        };

        /// <summary>Serialized buttons and the method of their own component each one calls.</summary>
        static readonly Dictionary<string, string> Clicks = new Dictionary<string, string>
        {
            ["LevelView._fightBossButton"] = "FightBoss",
            ["LevelView._escapeFromBossButton"] = "EscapeFromBoss",
            ["UpgradeView._upgradeTapButton"] = "UpgradeTap",
            ["UpgradeView._purchaseFriendButton"] = "PurchaseFriend",
            ["UpgradeView._autoTapButton"] = "BeginAutoTap",
            ["UpgradeView._moneyMultiplyButton"] = "BeginMoneyMultiply",
            ["UpgradeFriendPanel._upgradeButton"] = "Upgrade",
            ["PurchaseFriendPanel._friendButton"] = "Select",
            ["PurchaseFriendView._purchaseFriendButton"] = "PurchaseSelectedFriend",
            ["PurchaseFriendView._treasure1Button"] = "ShowTreasure1Detail",
            ["PurchaseFriendView._treasure2Button"] = "ShowTreasure2Detail",
            ["PurchaseFriendView._treasure3Button"] = "ShowTreasure3Detail",
            ["FriendTreasuresPanel._treasure1Button"] = "ShowTreasure1Detail",
            ["FriendTreasuresPanel._treasure2Button"] = "ShowTreasure2Detail",
            ["FriendTreasuresPanel._treasure3Button"] = "ShowTreasure3Detail",
            ["MissionPanel._missionReadyButton"] = "CompleteMission",
            ["TreasuresView._resetButton"] = "Reset",
            ["ConfirmResetView._resetButton"] = "Reset",
            ["ConfirmResetView._continueButton"] = "Continue",
            ["ConfirmResetView._closeButton"] = "Hide",
            ["ConfirmResetView._treasureButton"] = "ShowTreasureInfo",
            ["ConfirmVideoView._onConfirmButton"] = "Confirm",
            ["ConfirmVideoView._onCancelButton"] = "Hide",
        };

        /// <summary>
        /// Both serve only the current Build: _settings feeds Configure and Strings, and _systems
        /// maps each system type to its component for later steps. A second component of the same
        /// type replaces the first entry.
        /// </summary>
        static JsonElement _settings;
        static readonly Dictionary<Type, Component> _systems = new Dictionary<Type, Component>();

        /// <summary>
        /// Order matters: BuildWorld reads the Friends, Missions, Stages, Enemies and Effect
        /// controllers registered by the loop, and BuildTutorial wires a button to the
        /// TutorialController, so systems come before the world and the interface.
        /// </summary>
        public static void Build(JsonElement settings)
        {
            _settings = settings;
            _systems.Clear();

            // World slots lie at z 0, in front of this camera at z -10; GameHost.Look measures
            // screen positions from its x and y.
            var camera = System<Camera>("Main Camera");
            camera.transform.position = new Vector3(0, 0, -10);
            System<EventSystem>();
            foreach (var type in new[]
            {
                typeof(ScenesManager), typeof(PersistanceManager), typeof(AudioController), typeof(AnalyticsController),
                typeof(AdsController), typeof(RMNotificationsController), typeof(UpdateManager), typeof(TapInputController),
                typeof(PlayerController), typeof(ProgressionController), typeof(CombatController), typeof(PowerUpsController),
                typeof(TreasuresController), typeof(ResetController), typeof(TutorialController), typeof(StoryController),
                typeof(OfflineController), typeof(MissionsController), typeof(StagesController), typeof(FriendsController),
                typeof(EffectController), typeof(EnemiesController),
            })
                System(type, type.Name);
            System<RabbitcornController>("Rabbitcorn");
            BuildWorld();
            BuildInterface();
            // Loader is added only after every system and view exists.
            System<Loader>();
        }

        static T System<T>(string name = null) where T : Component => (T)System(typeof(T), name ?? typeof(T).Name);

        /// <summary>
        /// Creates an object for the component and configures it along with every other
        /// MonoBehaviour that AddComponent brought onto the object or its children. It then records
        /// the component under its type.
        /// </summary>
        static Component System(Type type, string name)
        {
            var component = new GameObject(name).AddComponent(type);
            Configure(component);
            foreach (var required in component.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c != component))
                Configure(required);
            _systems[type] = component;
            return component;
        }

        /// <summary>Sets a component's values from the settings entry named after its type, then gives
        /// each art and sound field a blank placeholder.</summary>
        static void Configure(object component)
        {
            // Only fields named in the entry are overwritten; a type without an entry keeps its
            // defaults. A settings file without a components object throws here.
            if (_settings.GetProperty("components").TryGetProperty(component.GetType().Name, out var values))
                JsonUtility.FromJsonOverwrite(values.GetRawText(), component);
            Placeholders(component);
        }

        /// <summary>
        /// Walks the runtime type and its bases, stopping at UnityEngine types, over public or
        /// SerializeField fields. A null Sprite, AudioClip or Texture2D gets a new one named after
        /// the field without leading underscores, so a field _icon gives icon. A null or empty
        /// generic list of them gets three, icon1 to icon3. Serializable plain objects, alone or
        /// inside lists, are walked the same way, so art nested in data is filled too.
        /// </summary>
        static void Placeholders(object target)
        {
            for (var type = target.GetType(); type != null && type.Namespace != "UnityEngine" && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(Fields).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    var value = field.GetValue(target);
                    var name = field.Name.TrimStart('_');
                    var element = field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : null;
                    if (value == null && IsAsset(field.FieldType))
                        field.SetValue(target, Asset(field.FieldType, name));
                    else if (element != null && IsAsset(element) && (value == null || ((IList)value).Count == 0))
                    {
                        // The list is created from the field's own type, so a List<Sprite> field
                        // receives a List<Sprite>.
                        var list = (IList)Activator.CreateInstance(field.FieldType);
                        for (int i = 1; i <= 3; i++)
                            list.Add(Asset(element, name + i));
                        field.SetValue(target, list);
                    }
                    else if (value is IList items)
                    {
                        foreach (var item in items)
                            if (item != null && IsData(item.GetType()))
                                Placeholders(item);
                    }
                    else if (value != null && IsData(field.FieldType))
                        Placeholders(value);
                }
        }

        /// <summary>Serializable plain data that may hold art fields of its own.</summary>
        static bool IsData(Type type) => type.IsClass && type.IsSerializable && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type);

        /// <summary>
        /// The three asset kinds that receive placeholders.
        /// </summary>
        static bool IsAsset(Type type) => type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture2D);

        /// <summary>
        /// Placeholder assets carry nothing but their name.
        /// </summary>
        static UnityEngine.Object Asset(Type type, string name)
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// The most-derived declaration wins; walking BaseType reaches private fields of base
        /// classes that a DeclaredOnly lookup on the runtime type misses.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Same lookup as Set; the cast throws InvalidCastException when the field holds another
        /// type.
        /// </summary>
        static T Get<T>(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields);
                if (info != null)
                    return (T)info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Reads a top-level array of strings from the settings; a missing name throws.
        /// </summary>
        static string[] Strings(string name) => _settings.GetProperty(name).EnumerateArray().Select(e => e.GetString()).ToArray();

        /// <summary>
        /// worldPositionStays is false, so the child keeps its local values under the parent.
        /// </summary>
        static GameObject Child(Component parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Marks the root with Engine.MarkAsPrefab and hands it back so calls can chain.
        /// </summary>
        static GameObject Prefab(GameObject root)
        {
            Engine.MarkAsPrefab(root);
            return root;
        }

        // ----- world -----

        static void BuildWorld()
        {
            var friends = (FriendsController)_systems[typeof(FriendsController)];
            // Four helper slots in two columns and two rows: i = 1 gives (0.4, -2.2), i = 2 gives
            // (0.85, -2.2), i = 3 gives (0.4, -3.3) and i = 4 gives (0.85, -3.3). Each is assigned
            // to the FriendsController field _slot_1 to _slot_4.
            for (int i = 1; i <= 4; i++)
            {
                var slot = new GameObject("HelperSlot" + i).AddComponent<com.RalleVel.RabbitsVsMutants.Slot>();
                Set(slot, "_align", com.RalleVel.RabbitsVsMutants.Slot.Align.Left);
                Set(slot, "_position", new Vector3(0.4f + 0.45f * ((i - 1) % 2), -2.2f - 1.1f * ((i - 1) / 2), 0));
                Set(friends, "_slot_" + i, slot.transform);
            }

            // Each helpers entry becomes one Friend prefab, in settings order.
            var helpers = _settings.GetProperty("helpers").EnumerateArray().Select(Helper).ToArray();
            Set(friends, "_friendsPrefabs", helpers);

            var missions = ((MissionsController)_systems[typeof(MissionsController)]).Missions;
            // missionHelpers is indexed like Missions and must have at least as many entries. A
            // null entry keeps that mission's reward, and a name must match some helper's Key or
            // First throws.
            var missionHelpers = _settings.GetProperty("missionHelpers").EnumerateArray().Select(e => e.ValueKind == JsonValueKind.Null ? null : e.GetString()).ToArray();
            for (int i = 0; i < missions.Length; i++)
                if (missionHelpers[i] != null)
                {
                    // The reward is read, changed and written back because GetValue returns a
                    // boxed copy when _reward is a value type; without SetValue a struct reward
                    // would keep its old friend.
                    var field = typeof(Mission).GetField("_reward", Fields);
                    object reward = field.GetValue(missions[i]);
                    Set(reward, "_friendReward", helpers.First(h => h.Key == missionHelpers[i]));
                    field.SetValue(missions[i], reward);
                }

            // One Stage prefab per stage name, handed to StagesController in settings order.
            var stages = Strings("stages").Select(name =>
            {
                var stage = new GameObject("Stage").AddComponent<Stage>();
                Set(stage, "_name", name);
                Prefab(stage.gameObject);
                return stage;
            }).ToArray();
            Set(_systems[typeof(StagesController)], "_stagesPrefabs", stages);

            var spawn = _systems[typeof(EnemiesController)].GetComponent<EnemiesSpawn>();
            // Four enemy slots and a boss slot at the origin, all plain transforms at z 0.
            Set(spawn, "_enemiesSlots", new[] { (-1.6f, 0.2f), (-0.5f, -0.4f), (0.6f, 0.2f), (1.7f, -0.4f) }
                .Select((p, i) => WorldSlot("EnemySlot" + (i + 1), p.Item1, p.Item2)).ToArray());
            Set(spawn, "_bossSlot", WorldSlot("BossSlot", 0, 0));
            // Enemies and bosses share one prefab shape, told apart only by _isBoss.
            Set(spawn, "_enemiesPrefabs", Strings("enemies").Select(n => Enemy(n, false)).ToArray());
            Set(spawn, "_bossesPrefabs", Strings("bosses").Select(n => Enemy(n, true)).ToArray());

            var effects = _systems[typeof(EffectController)];
            // The effect prefabs are tap and hit particles, with the hit one also rotated at
            // random, two floating texts and a coin.
            Set(effects, "_tapEffectPrefab", Particles("TapEffect").transform);
            var hit = Particles("HitEffect");
            hit.AddComponent<RandomRotation>();
            Set(effects, "_hitEffectPrefab", hit.transform);
            Set(effects, "_textEffectPrefab", FloatingText("DamageText").transform);
            Set(effects, "_moneyTextEffectPrefab", FloatingText("MoneyText").transform);
            // The coin's GoldAnimator drives its MoveToEasingAnimation toward a fixed objective.
            var coin = new GameObject("Coin");
            var move = coin.AddComponent<MoveToEasingAnimation>();
            var gold = coin.AddComponent<GoldAnimator>();
            Set(gold, "_animator", move);
            Set(gold, "_objective", new Vector3(-2, 4.5f, -5));
            Set(effects, "_goldEffectPrefab", Prefab(coin).transform);
        }

        /// <summary>
        /// Each helper's own settings entry is applied directly rather than through Configure, then
        /// placeholders are added and the object takes the Friend's Name.
        /// </summary>
        static Friend Helper(JsonElement values)
        {
            var friend = new GameObject("Helper").AddComponent<Friend>();
            JsonUtility.FromJsonOverwrite(values.GetRawText(), friend);
            Placeholders(friend);
            friend.name = friend.Name;
            Prefab(friend.gameObject);
            return friend;
        }

        static Transform WorldSlot(string name, float x, float y)
        {
            var slot = new GameObject(name);
            slot.transform.position = new Vector3(x, y, 0);
            return slot.transform;
        }

        /// <summary>
        /// Each enemy has a Skeleton child holding the Animator, the SkeletonAnimator and the
        /// colour animation, plus four ParticleSystem children bound to _particles0 to _particles3.
        /// That Animator child is also what lets GameHost.Look list the enemy.
        /// </summary>
        static EnemyAnimator Enemy(string name, bool boss)
        {
            var enemy = new GameObject(name).AddComponent<EnemyAnimator>();
            var skeleton = Child(enemy, "Skeleton");
            Set(enemy, "_animator", skeleton.AddComponent<Animator>());
            skeleton.AddComponent<SkeletonAnimator>();
            Set(enemy, "_skeletonAnimation", skeleton.AddComponent<SkeletonColorEasingAnimation>());
            for (int i = 0; i < 4; i++)
                Set(enemy, "_particles" + i, Child(enemy, "Particles" + i, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            Set(enemy, "_isBoss", boss);
            Prefab(enemy.gameObject);
            return enemy;
        }

        /// <summary>
        /// A particle effect prefab lasting 0.5 s, with an EffectAnimator bound to its
        /// ParticleSystem.
        /// </summary>
        static GameObject Particles(string name)
        {
            var effect = new GameObject(name);
            var particles = effect.AddComponent<ParticleSystem>();
            particles.duration = 0.5f;
            Set(effect.AddComponent<EffectAnimator>(), "_particleTap", particles);
            return Prefab(effect);
        }

        /// <summary>
        /// A floating text prefab with a spawn animation, a move and a fade, the last two lasting
        /// 0.8 s each, all on the object that holds the text.
        /// </summary>
        static GameObject FloatingText(string name)
        {
            var effect = new GameObject(name);
            effect.AddComponent<TextMeshProUGUI>();
            var animator = effect.AddComponent<EffectTextAnimator>();
            Set(animator, "_spawnTextAnimation", effect.AddComponent<EasingAnimation>());
            var move = effect.AddComponent<MoveToEasingAnimation>();
            Set(move, "_duration", 0.8f);
            Set(animator, "_spawnMoveAnimation", move);
            var fade = effect.AddComponent<TextColorEasingAnimation>();
            Set(fade, "_duration", 0.8f);
            Set(animator, "_spawnAlphaAnimation", fade);
            return Prefab(effect);
        }

        // ----- interface -----

        static void BuildInterface()
        {
            // One Canvas root with a RectTransform, which is what makes GameHost treat the whole
            // interface as interface. Views are added in this order, so later views come later in
            // Interface, and Click's default of the last match favours the view created last.
            var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
            var level = View<LevelView>(canvas);
            // Nine On and nine Off wave step images are set directly, because Fill only creates
            // single elements.
            foreach (var state in new[] { "On", "Off" })
                Set(level, "_waveSteps" + state + "Images", Enumerable.Range(1, 9)
                    .Select(i => Child(level, "WaveStep" + state, typeof(Image)).GetComponent<Image>()).ToArray());
            Fill(level);
            Fill(View<PowerUpsView>(canvas));
            BuildMenu(canvas);

            var options = View<OptionsView>(canvas);
            Fill(options);
            // The Options button sits on the view itself, outside the hidden options panel, so it
            // can be clicked while that panel is inactive.
            AddButton(options.transform, "Options", options, "Show");
            // Get must follow Fill, which creates _optionsPanel.
            var optionsPanel = Get<RectTransform>(options, "_optionsPanel");
            foreach (var (name, method) in new[] { ("CloseOptions", "Hide"), ("Rate", "RateUs"), ("Achievements", "ShowAchievements"),
                ("Ranking", "ShowRanking"), ("Music", "SwitchMusic"), ("Sound", "SwitchSound"), ("Share", "Share") })
                AddButton(optionsPanel, name, options, method);

            var purchase = View<PurchaseFriendView>(canvas);
            // The row prefab is set before Fill, which only touches fields that are still null.
            Set(purchase, "_friendPanelPrefab", Row<PurchaseFriendPanel>("HelperCell"));
            Fill(purchase);
            AddButton(Get<RectTransform>(purchase, "_purchaseFriendPanel"), "ClosePurchase", purchase, "Hide");

            // Both reward views share the chest setup in Reward.
            Reward(View<MissionMoneyRewardView>(canvas));
            Reward(View<MissionFriendRewardView>(canvas));
            Fill(View<ConfirmResetView>(canvas));
            var detail = View<TreasureDetailView>(canvas);
            Fill(detail);
            AddButton(Get<RectTransform>(detail, "_treasureDetailPanel"), "CloseDetail", detail, "Hide");
            Fill(View<ConfirmVideoView>(canvas));
            var story = View<StoryView>(canvas);
            Fill(story);
            AddButton(Get<RectTransform>(story, "_storyPanel"), "Next", story, "Next");
            BuildTutorial(canvas);
            var exit = View<ExitView>(canvas);
            Fill(exit);
            var exitPanel = Get<RectTransform>(exit, "_exitConfirmPanel");
            AddButton(exitPanel, "Exit", exit, "ExitGame");
            AddButton(exitPanel, "Stay", exit, "Hide");
        }

        /// <summary>
        /// Views get a RectTransform at creation and keep local values under the canvas. They are
        /// configured but not filled, so callers can set fields first.
        /// </summary>
        static T View<T>(Transform parent) where T : Component
        {
            var view = new GameObject(typeof(T).Name, typeof(RectTransform), typeof(T)).GetComponent<T>();
            view.transform.SetParent(parent, false);
            Configure(view);
            return view;
        }

        /// <summary>
        /// A list row prefab built without a parent, then configured, filled and marked as prefab;
        /// its Image makes Look list it.
        /// </summary>
        static T Row<T>(string name) where T : Component
        {
            var row = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(T)).GetComponent<T>();
            Configure(row);
            Fill(row);
            Prefab(row.gameObject);
            return row;
        }

        /// <summary>
        /// The object name is what GameHost.Click matches; the persistent listener calls the named
        /// method on target.
        /// </summary>
        static Button AddButton(Transform parent, string name, Component target, string method)
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            button.transform.SetParent(parent, false);
            button.onClick.AddPersistentListener(target, method);
            return button;
        }

        /// <summary>Creates an interface element for each empty serialized interface field of a view: under
        /// the view's first panel (or the element the Parents table names), named after the field. Panels
        /// go under the view, or under the given parent.</summary>
        static void Fill(Component view, Transform panels = null)
        {
            var type = view.GetType();
            // Only serialized fields declared on the view's own type, still null and of a type
            // Creates accepts are filled, so fields the caller set earlier are left alone. The
            // first of them ending in Panel becomes the default parent.
            var fields = type.GetFields(Fields).Where(f => f.IsDefined(typeof(SerializeField)) && f.GetValue(view) == null && Creates(f.FieldType)).ToList();
            var firstPanel = fields.FirstOrDefault(f => f.Name.EndsWith("Panel"));
            var made = new Dictionary<string, GameObject>();

            // Make is memoised in made and creates a parent before its child by recursion, so
            // fields may come in any order.
            GameObject Make(FieldInfo field)
            {
                if (made.TryGetValue(field.Name, out var existing))
                    return existing;
                // Parents keys are prefixes for this view. In MissionPanel, _missionReadyButton
                // matches both _missionReady and _missionReadyButton. The first is dropped because
                // its value would make the field its own parent, which leaves the empty value and
                // puts the button on the view.
                var parentName = Parents.Where(p => p.Key.StartsWith(type.Name + ".") && field.Name.StartsWith(p.Key.Substring(type.Name.Length + 1)) && p.Value != field.Name)
                    .Select(p => p.Value).FirstOrDefault();
                // Other non-panel fields go under the first panel; panels never fall back to it.
                if (parentName == null && !field.Name.EndsWith("Panel") && firstPanel != null)
                    parentName = firstPanel.Name;
                // An empty name means the view itself, and panels without a table entry go under
                // panels when it is given. A named parent must be among this view's empty fields,
                // or First throws.
                var parent = !string.IsNullOrEmpty(parentName) ? Make(fields.First(f => f.Name == parentName)).transform
                    : field.Name.EndsWith("Panel") && panels != null ? panels : view.transform;
                var element = Element(field, type.Name);
                element.transform.SetParent(parent, false);
                // Listed elements and every panel not in Shown start inactive.
                if (Hidden.Contains(field.Name) || (field.Name.EndsWith("Panel") && !Shown.Contains(field.Name)))
                    element.SetActive(false);
                // A Transform field receives the RectTransform, which GetComponent(Transform)
                // returns.
                field.SetValue(view, field.FieldType == typeof(GameObject) ? (object)element : element.GetComponent(field.FieldType));
                // Buttons listed in Clicks call a method on the view itself.
                if (Clicks.TryGetValue(type.Name + "." + field.Name, out var method))
                    element.GetComponent<Button>().onClick.AddPersistentListener(view, method);
                made[field.Name] = element;
                return element;
            }

            foreach (var field in fields)
                Make(field);
        }

        /// <summary>
        /// The element types Fill can create; prefabs, arrays and all other fields are left to the
        /// caller.
        /// </summary>
        static bool Creates(Type type) =>
            type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(CanvasGroup) || type == typeof(Image)
            || type == typeof(TMP_Text) || type == typeof(Button) || type == typeof(Slider) || type == typeof(ScrollRect) || type == typeof(EasingAnimation);

        static GameObject Element(FieldInfo field, string viewName)
        {
            var type = field.FieldType;
            // The Names table replaces the derived name where two buttons would otherwise share
            // it.
            string name = Names.TryGetValue(viewName + "." + field.Name, out var given) ? given : ElementName(field.Name);
            // A button gets an Image beside it, text gets the concrete TextMeshProUGUI, and a
            // scroll view gets a 1000 × 1200 Viewport child set as its viewport.
            if (type == typeof(Button))
                return new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
            if (type == typeof(TMP_Text))
                return new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
            if (type == typeof(ScrollRect))
            {
                var scroll = new GameObject(name, typeof(RectTransform), typeof(ScrollRect));
                var viewport = new GameObject("Viewport", typeof(RectTransform));
                viewport.transform.SetParent(scroll.transform, false);
                ((RectTransform)viewport.transform).sizeDelta = new Vector2(1000, 1200);
                scroll.GetComponent<ScrollRect>().viewport = (RectTransform)viewport.transform;
                return scroll;
            }
            // A Transform field needs no component beyond the RectTransform.
            if (type == typeof(Transform))
                return new GameObject(name, typeof(RectTransform));
            return new GameObject(name, typeof(RectTransform), type);
        }

        /// <summary>"_fightBossButton" gives "FightBoss", "_moneyText" gives "Money".</summary>
        static string ElementName(string field)
        {
            // Button is stripped before Text, so _nameTextButton gives Name, and _rewardSlider
            // gives RewardSlider. A field that is only _Button keeps its whole name.
            var name = field.TrimStart('_');
            foreach (var suffix in new[] { "Button", "Text" })
                if (name.EndsWith(suffix) && name.Length > suffix.Length)
                    name = name.Substring(0, name.Length - suffix.Length);
            return char.ToUpperInvariant(name[0]) + name.Substring(1);
        }

        static void BuildMenu(Transform canvas)
        {
            // The menu is built by hand. Its panel starts inactive with a CanvasGroup that is not
            // interactable, so Click reports the panel's buttons as off until the game opens it.
            var menu = View<MenuView>(canvas);
            var panel = Child(menu, "MenuPanel", typeof(RectTransform), typeof(CanvasGroup));
            panel.SetActive(false);
            panel.GetComponent<CanvasGroup>().interactable = false;
            Set(menu, "_menuPanel", panel.GetComponent<CanvasGroup>());
            Set(menu, "_openAnimation", Move(panel, 0.2f, Vector3.zero, Vector3.zero));
            Set(menu, "_closeAnimation", Move(panel, 0.2f, Vector3.zero, Vector3.zero));
            Set(menu, "_openPosition", Vector3.zero);
            Set(menu, "_closePosition", new Vector3(0, -1500, 0));
            AddButton(panel.transform, "CloseMenu", menu, "Hide");

            // Each tab button calls the tab's ButtonDown, ButtonUp and SwitchXView methods on the
            // menu, in the order added. It carries an image plus a selected image and a warning
            // image, both hidden at first. Its open animation moves it to (0, 30, 0) and its close
            // animation back to zero.
            foreach (var (tab, field, view) in new[] { ("Upgrades", "_upgrades", "UpgradeView"), ("Missions", "_missions", "MissionsView"), ("Treasures", "_treasures", "TreasuresView") })
            {
                var button = AddButton(menu.transform, tab, menu, tab + "ButtonDown");
                button.onClick.AddPersistentListener(menu, tab + "ButtonUp");
                button.onClick.AddPersistentListener(menu, "Switch" + view);
                var image = Child(button, tab + "Image", typeof(Image));
                var selected = Child(button, tab + "Selected", typeof(Image));
                var warning = Child(button, tab + "Warning", typeof(Image));
                selected.SetActive(false);
                warning.SetActive(false);
                Set(menu, field + "ButtonImage", image.GetComponent<Image>());
                Set(menu, field + "ButtonSelectedImage", selected.GetComponent<Image>());
                Set(menu, field + "WarningImage", warning.GetComponent<Image>());
                Set(menu, field + "ButtonOpenAnimation", Move(button.gameObject, 0.2f, Vector3.zero, new Vector3(0, 30, 0)));
                Set(menu, field + "ButtonCloseAnimation", Move(button.gameObject, 0.2f, new Vector3(0, 30, 0), Vector3.zero));
            }

            // The three menu views are built like View but under the menu. Each gets its row
            // prefab before Fill and passes MenuPanel, so its panels go under it.
            foreach (var type in new[] { typeof(UpgradeView), typeof(MissionsView), typeof(TreasuresView) })
            {
                var view = new GameObject(type.Name, typeof(RectTransform), type).GetComponent(type);
                view.transform.SetParent(menu.transform, false);
                Configure(view);
                if (view is UpgradeView)
                    Set(view, "_upgradeFriendPanelPrefab", Row<UpgradeFriendPanel>("HelperRow"));
                if (view is MissionsView)
                    Set(view, "_missionsPanelPrefab", Row<MissionPanel>("MissionRow"));
                if (view is TreasuresView)
                    Set(view, "_friendTreasuresPanelPrefab", Row<FriendTreasuresPanel>("CollectionRow"));
                Fill(view, panel.transform);
            }
        }

        /// <summary>
        /// Adds a MoveToEasingAnimation to target with the given duration and start and end
        /// positions.
        /// </summary>
        static MoveToEasingAnimation Move(GameObject target, float duration, Vector3 start, Vector3 end)
        {
            var move = target.AddComponent<MoveToEasingAnimation>();
            Set(move, "_duration", duration);
            move.SetStartPosition(start);
            move.SetEndPosition(end);
            return move;
        }

        /// <summary>
        /// Fill comes first because the chest goes under the _missionRewardPanel it creates. The
        /// chest's CyclicScale starts disabled, and its Glow child starts hidden and is listed in
        /// _activateOnOpened. Fill(effect) creates the effect's own elements before its
        /// _openAnimation gets a 1 s duration.
        /// </summary>
        static void Reward(Component view)
        {
            Fill(view);
            var panel = Get<RectTransform>(view, "_missionRewardPanel");
            var chest = Child(panel.transform, "Chest", typeof(RectTransform), typeof(CameraShaker), typeof(CyclicScale), typeof(MissionChestEffect));
            chest.GetComponent<CyclicScale>().enabled = false;
            var effect = chest.GetComponent<MissionChestEffect>();
            Set(effect, "_shaker", chest.GetComponent<CameraShaker>());
            Set(effect, "_scaler", chest.GetComponent<CyclicScale>());
            var glow = Child(chest.transform, "Glow", typeof(RectTransform), typeof(Image));
            glow.SetActive(false);
            Set(effect, "_activateOnOpened", new[] { (RectTransform)glow.transform });
            Fill(effect);
            Set(Get<EasingAnimation>(effect, "_openAnimation"), "_duration", 1f);
            Set(view, "_chestEffect", effect);
            AddButton(panel, "CloseReward", view, "Hide");
        }

        /// <summary>
        /// The tutorial view gets its own Canvas with sortingOrder 10. After Fill, the hand gets an
        /// Image so Look shows it. The step image carries two EasingAnimations: the first alone
        /// serves the first step, and a sequence of both serves each later step.
        /// </summary>
        static void BuildTutorial(Transform canvas)
        {
            var tutorial = View<TutorialView>(canvas);
            tutorial.gameObject.AddComponent<Canvas>().sortingOrder = 10;
            Fill(tutorial);
            Get<RectTransform>(tutorial, "_handTutorial").gameObject.AddComponent<Image>();
            var step = Get<Image>(tutorial, "_stepImage").gameObject;
            var first = step.AddComponent<EasingAnimation>();
            var second = step.AddComponent<EasingAnimation>();
            var sequence = step.AddComponent<SequenceEasingAnimation>();
            Set(sequence, "_animations", new EasingAnimation[] { first, second });
            Set(tutorial, "_firstNextStepAnimation", first);
            Set(tutorial, "_nextStepAnimation", sequence);
            // TutorialNext calls NextStepTutorial on the TutorialController taken from _systems,
            // which Build filled before the interface.
            AddButton(Get<Transform>(tutorial, "_tutorialImagesPanel"), "TutorialNext", _systems[typeof(TutorialController)], "NextStepTutorial");
        }

    }
}
