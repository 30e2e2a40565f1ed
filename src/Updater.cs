using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 每帧调用登记的函数（参数为帧时间）
/// </summary>
public class Updater : MonoBehaviour
{
    private static Updater instance;

    public static Updater Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject updater = new GameObject("Updater");
                DontDestroyOnLoad(updater);
                instance = updater.AddComponent<Updater>();
            }
            return instance;
        }
    }

    private readonly List<Action<float>> functions = new List<Action<float>>();

    public void AddFun(Action<float> fun)
    {
        if (!functions.Contains(fun))
            functions.Add(fun);
    }

    public void RemoveFun(Action<float> fun)
    {
        functions.Remove(fun);
    }

    private void Update()
    {
        foreach (Action<float> fun in functions.ToArray())
        {
            fun(Time.deltaTime);
        }
    }
}
