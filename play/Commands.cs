// The typed commands of the start: what a player's clicks, typing and keys would do, and the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class Commands
{
    /// <summary>
    /// Covers private and static members as well as public and instance ones, so inspector fields
    /// and private handlers can be reached. Private members of base classes are not returned by
    /// these flags, which is why Target walks the base types itself.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>
    /// Splits off the first word as the command and trims the rest. Each command advances the
    /// engine by its own number of frames so scripts can react. A malformed argument, such as
    /// "frames abc" or an empty "frames", throws to the caller instead of being reported here. Only
    /// "quit" returns false.
    /// </summary>
    public bool Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "frames": RunFrames(int.Parse(rest)); break;
            // Rounds up so any positive time runs at least one frame. For example, if a frame were
            // 0.02 s, "seconds 0.05" gives 2.5, which rounds up to 3 frames. The number is parsed
            // in the invariant culture, so "0.5" works whatever the current culture is.
            case "seconds": RunFrames((int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / EngineHost.FrameSeconds)); break;
            case "click": Click(rest); break;
            case "type": Type(rest); break;
            case "set": Set(rest); break;
            // The key name is matched to a KeyCode member ignoring case, so "space" and "Space"
            // both work. An unknown name throws ArgumentException.
            case "key": Input.HostPressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); RunFrames(2); break;
            case "gui": GUI.HostPressButton(rest); RunFrames(1); break;
            case "mouse": Mouse(rest); break;
            case "open": Open(rest); break;
            case "show": Show(rest); break;
            case "touch": Touch(rest); break;
            // One frame follows the hook so scripts can react to the server event before the next
            // command.
            case "server": Server.Run(rest); RunFrames(1); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        return true;
    }

    /// <summary>
    /// Stops early once the application has asked to quit, so a long "frames" run does not go on
    /// past a quit. A zero or negative count runs nothing.
    /// </summary>
    static void RunFrames(int n)
    {
        for (int i = 0; i < n && !Application.HostQuitRequested; i++)
            EngineHost.RunFrame();
    }

    // Script.Member, the script's type found in the game's assembly; the instance is the first active
    // one (or any one, or none for a static member). Object/Script.Member: the one on that object
    // (its name, or the end of its path), where several objects carry the script; Object#N/Script.Member:
    // the Nth active one of several objects of that name (slots made from one prefab).
    static object Target(string scriptMember, out MemberInfo[] members, out Type type)
    {
        // The member is whatever follows the last dot, and the object path comes before the last
        // slash. For example, "Menu/Panel#2/CWSlot.OnClick" gives on "Menu/Panel", nth 2, type
        // CWSlot and member OnClick. Text with no dot makes Substring throw.
        int dot = scriptMember.LastIndexOf('.');
        string typeName = scriptMember.Substring(0, dot), memberName = scriptMember.Substring(dot + 1);
        int slash = typeName.LastIndexOf('/');
        string on = slash < 0 ? null : typeName.Substring(0, slash);
        typeName = typeName.Substring(slash + 1);
        int hash = on == null ? -1 : on.LastIndexOf('#'), nth = 0;
        // A '#' at the very start of the object name (hash 0) is kept as part of the name. Without
        // any '#', nth stays 0 and the first active match is used.
        if (hash > 0) { nth = int.Parse(on.Substring(hash + 1)); on = on.Substring(0, hash); }
        type = Scenes.FindType(typeName) ?? throw new ArgumentException("no script " + typeName);
        members = type.GetMember(memberName, All);
        // Runs only when the type itself has no such member, climbing base classes until one of
        // them declares it.
        for (Type t = type.BaseType; members.Length == 0 && t != null; t = t.BaseType)
            members = t.GetMember(memberName, All);
        if (members.Length == 0)
            throw new ArgumentException("no member " + scriptMember);
        // For a non-Component type there is no scene instance, so the result is null and only a
        // static member can be used with it.
        if (!typeof(Component).IsAssignableFrom(type))
            return null;
        Type script = type;
        // An object matches by exact name or when its full path ends in "/" + on. Inactive objects
        // are included here, and subclasses of the script count too, through IsInstanceOfType.
        Component[] found = EngineHost.AllGameObjects().Where(g => on == null || g.name == on || Path(g).EndsWith("/" + on))
            .SelectMany(g => g.GetComponents<Component>().Where(c => script.IsInstanceOfType(c))).ToArray();
        // N counts only active objects and starts at 1. An N beyond the number of active matches
        // yields null.
        if (nth > 0)
            return found.Where(c => c.gameObject.activeInHierarchy).ElementAtOrDefault(nth - 1);
        // Prefers an active instance, falls back to an inactive one, and gives null when there is
        // none.
        return found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found.FirstOrDefault();
    }

    static object Parse(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        // Only "1", "on" and "true" in any case mean true; any other text is false rather than an
        // error.
        if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "on";
        if (type == typeof(Vector2))
        {
            // Appending ",0" lets "3,4" or "3 4" reuse the Vector3 parser and come out as (3, 4).
            Vector3 v = (Vector3)Parse(text + ",0", typeof(Vector3));
            return new Vector2(v.x, v.y);
        }
        if (type == typeof(Vector3))
        {
            // Commas and spaces both separate the numbers and empty pieces are dropped, so "1, 2,
            // 3" works. Fewer than three numbers throws, and extra numbers are ignored.
            float[] v = text.Split(',', ' ').Where(s => s.Length > 0).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        // Scene objects and assets are looked up by name rather than parsed.
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            return Scenes.FindObject(text, type);
        // The invariant culture keeps "1.5" meaning one and a half even when CW_CULTURE sets a
        // culture with decimal commas.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // What a button or listener calls: click Script.Method [argument ...]
    static void Click(string rest)
    {
        string[] words = rest.Split(new[] { ' ' }, 2);
        object target = Target(words[0], out MemberInfo[] members, out Type type);
        // Among overloads, picks the one whose parameter count is nearest 1 when an argument was
        // given, or nearest 0 otherwise. Ties go to the first in reflection order because OrderBy
        // is stable. If the member is not a method, First throws.
        MethodInfo method = members.OfType<MethodInfo>()
            .OrderBy(m => Math.Abs(m.GetParameters().Length - (words.Length > 1 ? 1 : 0))).First();
        if (!method.IsStatic && target == null)
            throw new ArgumentException("no " + type.Name + " in the scene");
        ParameterInfo[] ps = method.GetParameters();
        object[] args = new object[ps.Length];
        // a handler of several parameters takes as many words (the last one takes the rest)
        string[] given = words.Length < 2 ? new string[0] : ps.Length > 1 ? words[1].Split(new[] { ' ' }, ps.Length) : new[] { words[1] };
        // Each parameter is filled, in order of preference, from a typed word, its declared
        // default, the target's own GameObject (as a handler taking its sender would get it), or
        // else the type's zero value or null.
        for (int i = 0; i < ps.Length; i++)
        {
            if (i < given.Length)
                args[i] = Parse(given[i], ps[i].ParameterType);
            else if (ps[i].HasDefaultValue)
                args[i] = ps[i].DefaultValue;
            else if (ps[i].ParameterType == typeof(GameObject) && target is Component c)
                args[i] = c.gameObject;
            else
                args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
        }
        object result = method.Invoke(method.IsStatic ? null : target, args);
        // A handler returning IEnumerator is started as a coroutine on the target, so it advances
        // with the frames that follow.
        if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb)
            mb.StartCoroutine(routine);
        RunFrames(1);
    }

    // A touch on the screen where an object is seen: touch OBJECT [TRIANGLE]. A ray from the screen
    // hits that object's collider (the triangle of it given) while the UI's touch area gets the click.
    static void Touch(string rest)
    {
        string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Unlike Target, the path must match exactly. Colliders on children count, and the first
        // enabled, active one wins. An empty argument makes words[0] throw.
        Collider c = EngineHost.AllGameObjects().Where(o => o.activeInHierarchy && (o.name == words[0] || Path(o) == words[0]))
            .SelectMany(o => o.GetComponentsInChildren<Collider>()).FirstOrDefault(x => x.enabled && x.gameObject.activeInHierarchy);
        if (c == null) { Console.WriteLine("no collider at " + words[0]); return; }
        // The click goes to the first active listener that has an onClick handler, which acts as
        // the touch area.
        UIEventListener area = EngineHost.AllGameObjects().Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<UIEventListener>()).FirstOrDefault(l => l != null && l.onClick != null);
        // The hit is set before OnClick so raycasts made inside the handler see this collider and
        // triangle. The finally block clears it even if the handler throws, so later frames hit
        // nothing.
        Physics.HostSetHit(c, words.Length > 1 ? int.Parse(words[1]) : 0);
        try { if (area != null) area.OnClick(); }
        finally { Physics.HostSetHit(null, 0); }
        RunFrames(1);
    }

    // A mouse button (0 left, 1 right, 2 middle) pressed and released at a screen point: mouse X Y [BUTTON]
    static void Mouse(string rest)
    {
        string[] w = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var pos = new Vector3(float.Parse(w[0], CultureInfo.InvariantCulture), float.Parse(w[1], CultureInfo.InvariantCulture), 0);
        int button = w.Length > 2 ? int.Parse(w[2]) : 0;
        // The button is held for one frame and released on the next, so scripts polling each frame
        // see one press and one release.
        Input.HostSetMouse(pos, button, true);
        RunFrames(1);
        Input.HostSetMouse(pos, button, false);
        RunFrames(1);
    }

    // What a button that shows a dialog does: open Object (by name or path)
    static void Open(string name)
    {
        GameObject g = Scenes.FindObject(name, typeof(GameObject)) as GameObject;
        if (g == null) { Console.WriteLine("no object " + name); return; }
        // Only the object's own active flag is set; under an inactive parent it stays hidden.
        g.SetActive(true);
        RunFrames(1);
    }

    // Typing into an input: type Script.field text (the field a UIInput, or a string)
    static void Type(string rest)
    {
        string[] words = rest.Split(new[] { ' ' }, 2);
        object target = Target(words[0], out MemberInfo[] members, out Type type);
        string text = words.Length > 1 ? words[1] : "";
        // Reads the member's current value. When that value has a string "value" property, as an
        // input widget does, the text goes through its setter. Otherwise the member itself is
        // assigned.
        object field = members[0] is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)members[0]).GetValue(target);
        PropertyInfo value = field?.GetType().GetProperty("value");
        if (value != null && value.PropertyType == typeof(string))
            value.SetValue(field, text);
        else
            Assign(target, members[0], text);
        RunFrames(1);
    }

    // An inspector value: set Script.field value (before the first frame, as the scene file would)
    static void Set(string rest)
    {
        string[] words = rest.Split(new[] { ' ' }, 2);
        object target = Target(words[0], out MemberInfo[] members, out Type type);
        // Runs no frame, unlike the other commands, so several "set" lines can be given before any
        // frame runs.
        Assign(target, members[0], words.Length > 1 ? words[1] : "");
    }

    static void Assign(object target, MemberInfo member, string text)
    {
        if (member is FieldInfo f)
        {
            // Array fields other than char[] take comma-separated items, each trimmed and parsed.
            // For example, "1, 2,3" into an int[] gives {1, 2, 3}.
            if (f.FieldType.IsArray && f.FieldType.GetElementType() != typeof(char))
            {
                string[] items = text.Split(',');
                Array a = Array.CreateInstance(f.FieldType.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    a.SetValue(Parse(items[i].Trim(), f.FieldType.GetElementType()), i);
                f.SetValue(target, a);
            }
            else
                f.SetValue(target, Parse(text, f.FieldType));
        }
        else if (member is PropertyInfo p)
            p.SetValue(target, Parse(text, p.PropertyType));
    }

    // The screen as text: each active object that shows a text or a value, with it.
    static void Show(string name)
    {
        var sb = new StringBuilder();
        IEnumerable<GameObject> objects = EngineHost.AllGameObjects().Where(g => g != null && g.activeInHierarchy);
        GameObject root = null;
        // With a name, only that object's subtree is listed, including objects that show nothing.
        // Component names are added, and the root's position is shown. The root is listed even
        // when inactive.
        if (name.Length > 0)
        {
            root = Scenes.FindObject(name, typeof(GameObject)) as GameObject;
            if (root == null) { Console.WriteLine("no object " + name); return; }
            objects = root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(g => g.activeInHierarchy || g == root);
        }
        sb.AppendLine("--- screen ---");
        foreach (GameObject g in objects)
        {
            string shown = Shown(g);
            if (shown != null || name.Length > 0)
                sb.AppendLine(Path(g) + (shown != null ? ": " + shown : "") +
                    (name.Length > 0 ? "  [" + string.Join(", ", g.GetComponents<Component>().Select(c => c.GetType().Name)) + "]" : "") +
                    (g == root ? string.Format(CultureInfo.InvariantCulture, " at ({0:F0}, {1:F0}, {2:F0})",
                        g.transform.position.x, g.transform.position.y, g.transform.position.z) : ""));
        }
        // Text drawn through GUI is reported only in the whole-screen listing.
        if (name.Length == 0 && GUI.HostDrawnTexts.Count > 0)
            sb.AppendLine("(gui): " + string.Join(" | ", GUI.HostDrawnTexts));
        sb.Append("--- end ---");
        Console.WriteLine(sb.ToString());
    }

    static string Shown(GameObject g)
    {
        var parts = new List<string>();
        foreach (Component c in g.GetComponents<Component>())
        {
            // Destroyed (null) components, transforms and disabled behaviours contribute nothing.
            if (c == null || c is Transform) continue;
            if (c is Behaviour b && !b.enabled) continue;
            PropertyInfo text = c.GetType().GetProperty("text", typeof(string));
            PropertyInfo value = c.GetType().GetProperty("value");
            if (text != null)
            {
                string s = (string)text.GetValue(c);
                // Empty texts are skipped, and newlines are escaped so each object stays on one
                // output line.
                if (!string.IsNullOrEmpty(s)) parts.Add("\"" + s.Replace("\n", "\\n") + "\"");
            }
            else if (value != null && (value.PropertyType == typeof(string) || value.PropertyType == typeof(float) || value.PropertyType == typeof(bool)))
            {
                parts.Add(c.GetType().Name + "=" + Convert.ToString(value.GetValue(c), CultureInfo.InvariantCulture));
            }
        }
        return parts.Count > 0 ? string.Join(" ", parts) : null;
    }

    /// <summary>
    /// Builds the names from the root down, such as "UI/Panel/Label". Target and Touch match
    /// against this path, and Show prints it.
    /// </summary>
    public static string Path(GameObject g)
    {
        string p = g.name;
        for (Transform t = g.transform.parent; t != null; t = t.parent)
            p = t.name + "/" + p;
        return p;
    }
}

// The game server's part that no script drives (other players, the operator): server Hook args calls the
// native stand-in's hook CWHost_Hook; a text argument that comes last takes the rest of the line.
static class Server
{
    [DllImport("CWExport")] static extern int CWHost_UserJoin(int id, string name, float x, float y, float z);
    [DllImport("CWExport")] static extern void CWHost_UserMove(int id, int moveDir, int dir, int speed);
    [DllImport("CWExport")] static extern void CWHost_UserStop(int id, float x, float z);
    [DllImport("CWExport")] static extern void CWHost_UserShoot(int id, int slot, float x, float y, float z);
    [DllImport("CWExport")] static extern void CWHost_UserHit(int hitterId, int targetId, int damage);
    [DllImport("CWExport")] static extern void CWHost_UserDie(int id);
    [DllImport("CWExport")] static extern void CWHost_UserLeave(int id);
    [DllImport("CWExport")] static extern void CWHost_DroneUserClose(int id);
    [DllImport("CWExport")] static extern void CWHost_UserHeight(int id, float height);
    [DllImport("CWExport")] static extern void CWHost_UserDetecting(int id, float seconds);
    [DllImport("CWExport")] static extern void CWHost_UserDir(int id, int type, float dir);
    [DllImport("CWExport")] static extern void CWHost_UserTargetShoot(int id, int slot, int targetId, int guided);
    [DllImport("CWExport")] static extern void CWHost_UserHitBlock(int id, int range);
    [DllImport("CWExport")] static extern void CWHost_UserHitTurret(int id, int turretId, int damage);
    [DllImport("CWExport")] static extern void CWHost_GameOver(int id);
    [DllImport("CWExport")] static extern void CWHost_AIEvent(int aiNumber, int type, int enemyId, int hp);
    [DllImport("CWExport")] static extern void CWHost_DroneAdd(int id, int entityId, float x, float y, float z);
    [DllImport("CWExport")] static extern void CWHost_DroneMove(int id, float x, float y, float z);
    [DllImport("CWExport")] static extern void CWHost_DroneAttack(int id, float x, float y, float z);
    [DllImport("CWExport")] static extern void CWHost_DroneDie(int id);
    [DllImport("CWExport")] static extern void CWHost_ChangeOwner(int id, int userId);
    [DllImport("CWExport")] static extern void CWHost_FriendRequest(string name);
    [DllImport("CWExport")] static extern void CWHost_AcceptFriend(string name);
    [DllImport("CWExport")] static extern void CWHost_PvpAsk(int id, int cash);
    [DllImport("CWExport")] static extern void CWHost_Notice(int type, string text);
    [DllImport("CWExport")] static extern void CWHost_MessageBox(string text);
    [DllImport("CWExport")] static extern void CWHost_SetUserLevel(int id, int level);
    [DllImport("CWExport")] static extern void CWHost_ReportWait(int calls);
    [DllImport("CWExport")] public static extern void CWHost_DropCallbacks();

    /// <summary>
    /// Resolves "CWHost_" plus the first word by reflection. For example, "server Notice 1 hello
    /// world" calls CWHost_Notice(1, "hello world").
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, 2);
        MethodInfo hook = typeof(Server).GetMethod("CWHost_" + words[0], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            ?? throw new ArgumentException("no server hook " + words[0]);
        ParameterInfo[] ps = hook.GetParameters();
        // Splits into exactly as many pieces as the hook has parameters. A hook without parameters
        // ignores any extra words.
        string[] args = ps.Length == 0 ? new string[0] : (words.Length > 1 ? words[1] : "").Split(new[] { ' ' }, ps.Length);
        // Too few words throws an error that lists the parameter names. For example, "server
        // UserJoin 5 Pilot 1 2 3" fills all five, and the name there must be one word because it
        // is not last.
        if (args.Length != ps.Length)
            throw new ArgumentException("server " + words[0] + " takes " + string.Join(" ", ps.Select(p => p.Name)));
        object result = hook.Invoke(null, ps.Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        // Void hooks return null, so only a hook with a result, such as UserJoin's int, prints
        // anything.
        if (result != null)
            Console.WriteLine("server " + words[0] + ": " + result);
    }
}
