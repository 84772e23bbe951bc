// Stand-in for the Android runtime-permission plug-in: every permission counts as granted; a check
// answers OnCheckAlreadyAction, a request (or the explaining dialog) answers OnResultAction with the
// permission among the granted ones.
using System;
using UnityEngine;

public class CheckEventArgs { public string permission; }
public class ErrorEventArgs { public string permission; }

public class ResultEventArgs
{
    public int requestCode;
    public string[] granted, denined;
}

public class AndroidPermission
{
    public Action<CheckEventArgs> OnCheckExplainAction, OnCheckNonExplainAction, OnCheckAlreadyAction;
    public Action<ErrorEventArgs> OnCheckFailedAction;
    public Action<ResultEventArgs> OnResultAction;

    public void Init() { }

    public void CheckPermission(string permission, int requestCode)
    {
        if (OnCheckAlreadyAction != null) OnCheckAlreadyAction(new CheckEventArgs { permission = permission });
    }

    public void RequestPermission(string permission, int requestCode)
    {
        Debug.Log("AndroidPermission: " + permission + " granted");
        if (OnResultAction != null) OnResultAction(new ResultEventArgs { requestCode = requestCode, granted = new[] { permission }, denined = new string[0] });
    }

    public void ShowDialog(string permission, int requestCode, string title, string message)
    {
        Debug.Log("AndroidPermission: " + title + " - " + message);
        RequestPermission(permission, requestCode);
    }
}
