using System.Linq;
using UnityEngine;
using Xunit;
public class DbgTmp
{
    [Fact]
    public void Dbg()
    {
        Play.IntoMainScene();
        Play.Run("aim Spider/FakeDeck", "click", "wait 1.2");
        var g = GameObject.Find("Spider").GetComponent<CardGame>();
        var lines = new System.Collections.Generic.List<string>();
        foreach (var p in g.piles) { var c = p.GetTopCard(); lines.Add("early " + p.name + " pile " + p.transform.position + " card " + c.transform.position + " rot " + c.transform.rotation + " stack " + c.GetStackPosition() + " " + c.GetStackRotation()); }
        Play.Run("wait 6");
        foreach (var p in g.piles) { var c = p.GetTopCard(); lines.Add(p.name + " pile " + p.transform.position + " " + p.transform.rotation + " card " + c.transform.position + " rot " + c.transform.rotation); }
        foreach (var f in g.foundations) { var c = f.GetTopCard(); lines.Add(f.name + " " + f.transform.position + " card " + c.transform.position + " rot " + c.transform.rotation); }
        System.IO.File.WriteAllLines("/tmp/dbgpos.txt", lines);
    }
}
