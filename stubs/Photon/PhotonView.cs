// Stand-in for PUN classic's PhotonView, PunRPC, PhotonTargets, PhotonMessageInfo and PhotonStream: views by id, RPCs run locally by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// PUN also has AllViaServer and AllBufferedViaServer, which this stub lacks, and the buffered
/// targets here only run the call now and keep nothing for players who join later.
/// </summary>
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute
{
}

/// <summary>
/// Empty in this stub, whereas PUN's struct carries the sender, the view and the timestamp of the
/// message.
/// </summary>
public struct PhotonMessageInfo
{
}

public class PhotonStream
{
}

public class PhotonView : Photon.MonoBehaviour
{
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    // The view id; a scene object's view keeps the one written in the scene file.
    [SerializeField]
    private int viewIdField;

    // Actor number of the owner; 0 = the room itself (scene objects), run by the master client.
    [NonSerialized]
    internal int ownerId;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            Unregister();
            viewIdField = value;
            Register();
        }
    }

    public bool isMine
    {
        get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.LocalPlayerId; }
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        return views.TryGetValue(viewID, out view) && view != null ? view : null;
    }

    internal static bool IsUsed(int viewID)
    {
        return Find(viewID) != null;
    }

    internal static void ClearAll()
    {
        views.Clear();
    }

    // Nobody else is ever in the room, so only the targets that include this client run, at once.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is dropped.");
            return;
        }
        bool runsHere = target == PhotonTargets.All || target == PhotonTargets.AllBuffered
            || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (runsHere)
        {
            ExecuteRpc(methodName, parameters);
        }
    }

    // Every [PunRPC] method of that name on the view's components whose parameters take the arguments.
    private void ExecuteRpc(string methodName, object[] args)
    {
        int invoked = 0;
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            var seen = new HashSet<MethodInfo>();
            for (Type type = behaviour.GetType(); type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true) || !seen.Add(method.GetBaseDefinition()))
                    {
                        continue;
                    }
                    if (!ArgumentsMatch(method.GetParameters(), args))
                    {
                        continue;
                    }
                    invoked++;
                    try
                    {
                        method.Invoke(behaviour, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }
        if (invoked == 0)
        {
            string types = string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name));
            Debug.LogError("PhotonView with ID " + viewID + " has no [PunRPC] method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + types);
        }
    }

    private static bool ArgumentsMatch(ParameterInfo[] parameters, object[] args)
    {
        // PUN also lets an RPC method end with a PhotonMessageInfo parameter, which it fills in
        // itself; this count check rejects such a method here, since nothing is appended to the
        // arguments.
        if (parameters.Length != args.Length)
        {
            return false;
        }
        for (int i = 0; i < args.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (args[i] == null ? type.IsValueType : !type.IsAssignableFrom(args[i].GetType()))
            {
                return false;
            }
        }
        return true;
    }

    private void Register()
    {
        if (viewIdField != 0)
        {
            views[viewIdField] = this;
        }
    }

    private void Unregister()
    {
        PhotonView view;
        if (views.TryGetValue(viewIdField, out view) && ReferenceEquals(view, this))
        {
            views.Remove(viewIdField);
        }
    }

    private void Awake()
    {
        Register();
    }

    private void OnDestroy()
    {
        Unregister();
    }
}
