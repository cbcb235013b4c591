/*
 * Plain field holders: Res carries api, v, ret and a nested Data carrying t.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Concurrent;

public class Res
{
    public string api;
    public string v;
    public string[] ret;
    public Data data;
}

public class Data
{
    public long t;
}
