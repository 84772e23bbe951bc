// The game's scenes and prefabs, built in code as the plainest objects holding the project's
// components (the engine's scene and prefab files are not here). Inspector fields no job reads
// specially get blank placeholders of their type, found by reflection, as children named after
// the field; GameObject panels start hidden, components shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const string First = "S1_Load", Play = "S2_Play", Lobby = "S0_LOBBY";

    // Arrays, sized as the code indexes them (others stay empty).
    static readonly Dictionary<string, int> sizes = new Dictionary<string, int> {
        ["arrayLevelGrahpic"] = 5, ["arrayLevelFoothold"] = 5, ["arrayTipOnClear"] = 3, ["arrayFont"] = 2, ["arrayTiles"] = 5,
        ["arrayBGM"] = (int)SOUND_BGM.SOUND_BGM_LENGTH, ["arrayFx"] = (int)SOUND_FX.SOUND_FX_LENGTH, ["arrayToggle"] = 31,
        ["arraySpecial"] = 4, ["arrayBG"] = 2, ["arrayKnightTexture"] = 5, ["arrayDamageDigit"] = 10, ["arrayRigidBody"] = 4,
        ["arrayImageRewardGem"] = 3, ["arrayTextRewardGem"] = 3, ["arrayImageRewardGold"] = 3, ["arrayTextRewardGold"] = 3,
        ["arrayImageRewardKnight"] = 3, ["arrayTextRewardKnight"] = 3 };
    // Placeholders shown (GameObjects) or hidden (components) at the start, unlike the default.
    static readonly Regex flipped = new Regex("^(topRoot|bottomRoot|princessRoot|knightContents|arrayLevelGrahpic0|buttonPlay|buttonLogin|rawLogoBG|scriptDataSelection|arrayTipOnClear.|image(Ready|GameStart|GameOver|Msg.*|WarningMobApproach|TileChange|TimerMarkRed)|.*Templete)$");
    // What else sits on a placeholder's object (by field name, or by the field's type).
    static readonly Dictionary<string, Type[]> parts = new Dictionary<string, Type[]> {
        ["objectMessage"] = new[] { typeof(N5UIDialogMessage) }, ["pauseRoot"] = new[] { typeof(N5UIPopupPause) },
        ["prefabCanvasPlay"] = new[] { typeof(N5UIDialogPlay) }, ["knightTemplate"] = new[] { typeof(N5UIListItemKnight) },
        ["knightTemplateSpecial"] = new[] { typeof(N5UIListItemKnight) }, ["knightIconTemp"] = new[] { typeof(TweenScale) }, ["knightArriveTip"] = new[] { typeof(TweenPosition) },
        ["imageGameStart"] = new[] { typeof(LsUIFadein) }, ["tipShoot"] = new[] { typeof(N5UITipShoot) }, ["tipRecall"] = new[] { typeof(N5UITipRecall) }, [nameof(N5UIDamageDigit)] = new[] { typeof(Text) },
        [nameof(N5UIDigitEffect)] = new[] { typeof(Text), typeof(TweenAlpha), typeof(TweenPosition) }, [nameof(N5ShareInterface)] = new[] { typeof(cn.sharesdk.unity3d.ShareSDK) } };
    // The panel a placeholder sits in when its owner has that panel too, so that hiding the panel hides it.
    static readonly (string panel, Regex names)[] panels = {
        ("startRoot", new Regex("^(text(Account|Nickname|HaveGem|HaveGold|WatchAdReward|AdWatchReward|PrincessLevelStart)|imageGameLogo.*|imageGoldBG|imageAdWatchRewardBG|button(Continue|Coupon|ShopGem|WatchAd|LeaderBoard.*|Achievement.*)|objectNotiAchieveReward)$")),
        ("clearRoot", new Regex("Clear")), ("resultRoot", new Regex("Result")), ("levelupRoot", new Regex("Levelup")),
        ("storeGemRoot", new Regex("StoreGem")), ("storeGoldRoot", new Regex("StoreGold")), ("rootGC", new Regex("GC|GetSpecial")),
        ("knightSpecialDetail", new Regex("^(textKnightSpecialDetail.*|imageKnightSpecialDetail)$")), ("knightArriveTip", new Regex("^knightArrive(Icon|Power)$")), ("knightObject", new Regex("^(knight(?!Arrive)[A-Z].*|textKnight(Power|Number|Special).*|imageKnightSpecial.*|scrollRectKnightManage|tipKnightManageRemove|buttonKnightManageDelete|textKnightManage(Gold|Gem)Have)$")),
        ("canvasSetting", new Regex("Setting|^toggle|buttonLogout|buttonData|backup|imageBackup|imageRestore|dropDownLanguage")),
        ("reviewRoot", new Regex("^(reviewIcon|reviewOK|textReviewMessage)$")), ("bossAlertRoot", new Regex("^imageBossAlert$")),
        ("tipObject", new Regex("^imagetip")), ("objectMesssageOK", new Regex("^textMessageOK")), ("eventPopupRoot", new Regex("^rawImagePopup$")),
        ("exitRootWithCross", new Regex("^rawImageCrossPopup$")), ("rootGem", new Regex("^textRewardGem$")), ("rootGold", new Regex("^textRewardGold$")), ("rootKnight", new Regex("^textRewardKnight")), ("objectFade", new Regex("^imageFade$")), ("backupMessageRoot", new Regex("^textBackupMessage$")), ("canvasNickname", new Regex("^inputNickname$")),
        ("gameRoot", new Regex("^(text(Gold|Have|HaveSlash|HaveMax|Wave|Line|WaveLine.*|Best|PrincessLevel|Exp.*|PricessHP.*|Skill.*|KnightManagePower|KnightNew|.*InGame)|image(GaugeExp|PricessHP|MobMoveTimer|TimerMark.*|KnightManage.|Ready|GameStart|GameOver|MsgGood|MsgNice|WarningMobApproach)|button(Pause|Skill.|KnightManage)|tip.*|objectTimerHurryUp|rootGuideSkill(Metho|Spear))$")) };
    static readonly Assembly game = typeof(N5GameMaster).Assembly;
    // The GameObject placeholders (panels, roots, markers), for the host's show.
    public static readonly HashSet<GameObject> Panels = new HashSet<GameObject>();

    // Registers the layers, the prefabs and the scenes (the first scene first).
    public static void Register()
    {
        string[] layers = { "unit", "enemy", "wall", "wall_far", "level", "ground", "ground_touch" };
        for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(8 + i, layers[i]);
        LayerMask.SetLayerName(20, "none_collider");
        // The project's collision settings: knights pass through one another; one on none_collider touches only the ground.
        Physics.IgnoreLayerCollision(8, 8);
        for (int i = 0; i < 32; i++) Physics.IgnoreLayerCollision(20, i, i != 13);
        // The launcher; knights called back head for its retreat point on the ground strip behind it.
        Prefab("PLAYER", typeof(Animator), typeof(N5UnitPlayer)).GetComponent<N5UnitPlayer>().retreatPoint.localPosition = new Vector3(0, 0, -4);
        // A knight flies flat on the field, turned only by its own code.
        GameObject knight = Prefab("KNIGHT", typeof(Animator), typeof(Rigidbody), typeof(SphereCollider), typeof(N5UnitMyBase));
        knight.layer = LayerMask.NameToLayer("unit");
        knight.GetComponent<Rigidbody>().useGravity = false;
        knight.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        foreach (var (name, type) in new[] { ("MOB", typeof(N5UnitBlock)), ("BOSS", typeof(N5UnitBlock)), ("BOMB", typeof(N5UnitBlock)), ("ADD_KNIGHT", typeof(N5UnitKnightJail)) })
        {
            GameObject block = Prefab(name, typeof(Rigidbody), typeof(BoxCollider), type);
            block.layer = LayerMask.NameToLayer("enemy");
            block.GetComponent<BoxCollider>().size = new Vector3(3.6f, 4, 3.6f);
        }
        Prefab("crash_piece", typeof(N5Crash));
        Prefab("SCORE_N", typeof(N5UIScore));
        Prefab("ADD_UNIT", typeof(N5UIFlyto));
        Prefab("AD_DIGIT", typeof(N5UIFlyto));
        foreach (string name in new[] { "DIGIT_EFFECT_RED", "DIGIT_EFFECT_YELLOW", "DIGIT_EFFECT_YELLOW_NORMAL" }) Prefab(name, typeof(N5UIDigitEffect));
        foreach (string name in new[] { "CFXM_Spell_Fire", "CFXM_Hit_NormalMob", "CFXM_JumpOver", "CFXM_Clone", "CFX_GroundSmokeExplosionAlt", "tile_over" }) Prefab(name, typeof(ParticleSystem));
        GameObject global = PlayerLoop.NewPrefab("01.Global");
        // Woken in this order: each Awake reads the ones before it.
        foreach (Type t in new[] { typeof(N5Config), typeof(N5Data), typeof(N5Inven), typeof(N5GameServerIf), typeof(N5ChannelInterface), typeof(N5SoundManager),
            typeof(N5SceneManager), typeof(N5Application), typeof(LsObjectPool), typeof(LsAdHelper), typeof(LsIApManager), typeof(LsGPGS), typeof(N5QuickListener), typeof(N5ShareInterface) })
            Add(Child(t.Name, global.transform, true), t);

        PlayerLoop.RegisterScene(First, () => Build(
            Root("SceneStarter", g => g.GetComponent<N5SceneStarter>().prefabGlobal = global, typeof(N5SceneStarter)), Root("Loading", null, typeof(N5Loading))));
        PlayerLoop.RegisterScene(Play, () => Build(Field()));
        PlayerLoop.RegisterScene(Lobby, () => Build(Root("Lobby", null, typeof(N5Lobby)), Camera(null)));
    }

    static GameObject Prefab(string name, params Type[] types)
    {
        GameObject prefab = PlayerLoop.NewPrefab(name);
        // Saved hidden: the pool wakes a copy when it hands it out, in the scene that uses it.
        prefab.SetActive(false);
        foreach (Type t in types) Add(prefab, t);
        PlayerLoop.RegisterPrefab("Prefab/" + name, prefab);
        return prefab;
    }

    // A scene's objects are built hidden and woken together once every field is set.
    static void Build(params GameObject[] roots) { foreach (GameObject g in roots) g.SetActive(true); }

    // An object with its components; set gives fields their scene values before the rest get placeholders.
    static GameObject Root(string name, Action<GameObject> set, params Type[] types)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        foreach (Type t in types) g.AddComponent(t);
        set?.Invoke(g);
        foreach (Type t in types) Add(g, t);
        return g;
    }

    static GameObject Camera(Transform target)
    {
        GameObject g = Root("Main Camera", c => { c.GetComponent<OrbitCamera>().target = target; c.GetComponent<Camera>().fieldOfView = 12; }, typeof(Camera), typeof(OrbitCamera));
        g.tag = "MainCamera";
        return g;
    }

    // S2_Play: the field (4 units a tile, 6 columns from leftTop, far rows at +z), its thick walls, the
    // ground strip the knights land on (layer 13) behind the launcher, the wide ground_touch plane
    // the aim's raycast hits; N5GameMaster with the enemy force, the spell manager and the four
    // spells; the camera orbiting the field's centre; the light; the princess (a model), who casts the spells.
    static GameObject[] Field()
    {
        GameObject Box(string name, string layer, Vector3 at, Vector3 size, bool trigger, params Type[] types)
        {
            GameObject g = Root(name, null, types.Prepend(typeof(BoxCollider)).ToArray());
            g.layer = LayerMask.NameToLayer(layer);
            g.transform.position = at;
            var box = g.GetComponent<BoxCollider>();
            box.size = size; box.isTrigger = trigger;
            return g;
        }
        Transform Spot(string name, Vector3 at) { var g = new GameObject(name); g.transform.position = at; return g.transform; }
        Transform leftTop = Spot("leftTop", new Vector3(-12, 0, 20)), spawn = Spot("spawnPlayer", new Vector3(0, 0, -28)), centre = Spot("centre", new Vector3(0, 0, -5));
        GameObject master = Root("GameMaster", g =>
        {
            g.GetComponent<N5EnemyForce>().leftTop = leftTop;
            g.GetComponent<N5GameMaster>().transformSpawnPlayer = spawn;
            g.GetComponent<N5SpellSpearTrap>().typeSpell = N5Spell.Type.SPEAR_TRAP;
            g.GetComponent<N5SpellHeal>().typeSpell = N5Spell.Type.HEAL;
            g.GetComponent<N5SpellFireball>().typeSpell = N5Spell.Type.FIREBALL;
        }, typeof(N5EnemyForce), typeof(N5SpellThunder), typeof(N5SpellSpearTrap), typeof(N5SpellHeal), typeof(N5SpellFireball), typeof(N5SpellManager), typeof(N5GameMaster));
        return new[] { leftTop.gameObject, spawn.gameObject, centre.gameObject, master, Camera(centre), Root("LightControl", null, typeof(N5LightControl)), Root("Princess", g => new GameObject("model", typeof(SkinnedMeshRenderer)).transform.SetParent(g.transform, false), typeof(N5UIAnimationPrincess)),
            Box("groundTouch", "ground_touch", new Vector3(0, -2, 0), new Vector3(1000, 1, 1000), true),
            // Its top at the knights' feet (spheres of unitRadius 1 about y 0): they roll onto it and rest there.
            Box("ground", "ground", new Vector3(0, -3, -36), new Vector3(44, 4, 12), false),
            Box("wallLeft", "wall", new Vector3(-17, 0, -4), new Vector3(10, 4, 80), false, typeof(N5CollideWall)),
            Box("wallRight", "wall", new Vector3(17, 0, -4), new Vector3(10, 4, 80), false, typeof(N5CollideWall)),
            Box("wallFar", "wall_far", new Vector3(0, 0, 29), new Vector3(44, 4, 10), false, typeof(N5CollideWall)),
            Box("wallNear", "Default", new Vector3(0, 0, -22), new Vector3(24, 4, 1), true, typeof(N5CollideWallNear)) };
    }

    static GameObject Child(string name, Transform parent, bool active)
    {
        var g = new GameObject(name);
        g.AddComponent<RectTransform>();
        g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static Component Add(GameObject g, Type t)
    {
        Component c = g.GetComponent(t) ?? g.AddComponent(t);
        if (c is ScrollRect r && !r.content) r.content = (RectTransform)Child("content", g.transform, true).transform;
        foreach (Type p in parts.GetValueOrDefault(t.Name, Type.EmptyTypes)) Add(g, p);
        if (t.Assembly == game) Fill(c, c.transform);
        return c;
    }

    // A dialog's tabs (its Toggle fields) share one group, the first one on, as the scene saves them.
    static void Tabs(Component dialog)
    {
        Toggle[] tabs = dialog.GetType().GetFields().Where(f => f.FieldType == typeof(Toggle)).Select(f => (Toggle)f.GetValue(dialog)).ToArray();
        if (tabs.Length == 0) return;
        var group = dialog.gameObject.AddComponent<ToggleGroup>();
        foreach (Toggle t in tabs) t.group = group;
        tabs[0].isOn = true;
    }

    // Fills each serialized field left empty (null, or an empty array given a size) with a placeholder.
    static void Fill(object o, Transform at)
    {
        foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
            object v = f.GetValue(o);
            if (v == null || v is Array a && a.Length == 0 && sizes.ContainsKey(f.Name))
                f.SetValue(o, Make(f.FieldType, f.Name, at) ?? v);
        }
        if (!(o is Component)) return;
        List<Transform> placed = at.Cast<Transform>().ToList();
        foreach (var (panel, names) in panels)
            if (placed.FirstOrDefault(t => t.name == panel) is Transform p)
                foreach (Transform t in placed) if (t != p && t.parent == at && names.IsMatch(t.name)) t.SetParent(p, false);
    }

    static object Make(Type t, string name, Transform at)
    {
        if (t == typeof(string)) return "";
        if (t.IsArray)
        {
            Type e = t.GetElementType();
            var a = Array.CreateInstance(e, sizes.GetValueOrDefault(name));
            for (int i = 0; i < a.Length; i++) a.SetValue(Make(e, name + i, at), i);
            return a;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
        if (t.IsAbstract) return null;
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
        {
            GameObject g = name.StartsWith("prefab") ? PlayerLoop.NewPrefab(name) : Child(name, at, (t == typeof(GameObject)) == flipped.IsMatch(name));
            if (t == typeof(GameObject)) Panels.Add(g);
            foreach (Type p in parts.GetValueOrDefault(name, Type.EmptyTypes)) Add(g, p);
            if (name.StartsWith("dialog") && game.GetType("N5UIDialog" + name.Substring(6)) is Type d) Tabs(Add(g, d));
            return t == typeof(GameObject) ? g : typeof(Transform).IsAssignableFrom(t) ? g.transform : Add(g, t);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }
        if (t.Assembly != game || !t.IsClass || !t.IsDefined(typeof(SerializableAttribute))) return null;
        // As the engine's serializer makes it: without a constructor when the class has no plain one.
        object o = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        Fill(o, at);
        return o;
    }
}
