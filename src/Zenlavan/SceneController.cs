/*
 * Describes how a scene is to be started, as plain data objects. The abstract base records a
 * ControlType tag. Each subclass stores its own launch values: either a C# scene type with an
 * entry parameter and argument, or a script module with a filename or script name and argument.
 * The script variants only choose which of those fields to fill, and some are told apart only by
 * their class.
 */
using UnityEngine;
using System;

using SLua;


namespace Zenlavan
{

// シーンの起動方法を指定する
public abstract class SceneController
{
    protected SceneController(Type type)
    {
        ControlType = type;
    }

    public Type ControlType { get; protected set; }

    /// <summary>
    /// Inside this hierarchy the name Type means this nested enum rather than System.Type, which is
    /// why the entry controllers write System.Type in full.
    /// </summary>
    public enum Type
    {
        None,
        EntryScene,
        EntryScriptScene,
    }
}

//-------------------------------------------------------------------------
// その0 : GameObjectをC#のOBJECT固定とする
public class EntrySceneController : SceneController
{
    //-------------------------------------------------------------------------
    // argumentパラメータを渡せます
    public EntrySceneController(System.Type type, object entryParam = null, object argument = null)
        : base(Type.EntryScene)
    {
        ObjectType = type;
        EntryParam = entryParam;
        Argument = argument;
    }

    /// <summary>
    /// Any System.Type is accepted here; nothing in this class checks that it derives from
    /// SceneBase.
    /// </summary>
    public System.Type ObjectType { get; protected set; }
    public object EntryParam { get; protected set; }
    public object Argument { get; protected set; }
}

// テンプレート明示的指定省略のためのクラス
public class EntrySceneController<T> : EntrySceneController where T : SceneBase
{
    /// <summary>
    /// The constraint limits T to SceneBase subclasses, and typeof(T) becomes ObjectType.
    /// </summary>
    public EntrySceneController(object entryParam = null, object argument = null)
        : base(typeof(T), entryParam, argument)
    {
    }
}

//-------------------------------------------------------------------------
// その1 : GameObjectをScriptで動的変更する
public class EntryScriptSceneControllerEx : SceneController
{
    //-------------------------------------------------------------------------
    // argumentパラメータを渡せます
    public EntryScriptSceneControllerEx(ScriptModule module, string filename, string scriptName = null, object argument = null)
        : base(Type.EntryScriptScene)
    {
        Module = module;
        Filename = filename;
        ScriptName = scriptName;
        Argument = argument;
    }

    public ScriptModule Module { get; protected set; }
    public string Filename { get; protected set; }
    public string ScriptName { get; protected set; }
    public object Argument { get; protected set; }
}

// ファイル名参照用
public class EntryScriptSceneController : EntryScriptSceneControllerEx
{
    public EntryScriptSceneController(ScriptModule module, string filename, object argument = null)
        : base(module, filename, null, argument)
    {
    }
}
// スクリプト名参照用
public class EntryScriptSceneControllerThis : EntryScriptSceneControllerEx
{
    /// <summary>
    /// Leaves Filename null and sets ScriptName instead.
    /// </summary>
    public EntryScriptSceneControllerThis(ScriptModule module, string scriptName, object argument = null)
        : base(module, null, scriptName, argument)
    {
    }
}
// ファイル名参照用で、ロード遅延させる
public class EntryScriptSceneControllerLoad : EntryScriptSceneControllerEx
{
    /// <summary>
    /// Fills exactly the same fields as EntryScriptSceneController, so only the runtime class tells
    /// the two apart.
    /// </summary>
    public EntryScriptSceneControllerLoad(ScriptModule module, string filename, object argument = null)
        : base(module, filename, null, argument)
    {
    }
}
// 新しいスクリプトインスタンスで実行する
public class EntryScriptSceneControllerNew : EntryScriptSceneControllerEx
{
    /// <summary>
    /// Module is left null.
    /// </summary>
    public EntryScriptSceneControllerNew(string filename, object argument = null)
        : base(null, filename, null, argument)
    {
    }
}
}// namespace Zenlavan
