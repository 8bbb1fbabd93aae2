using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ScratchTmp {
    [Fact]
    public void Held() {
        string folder = TravelTests.LoadPark(room => SidewalkScene.Build(room));
        Character fanna = GameObject.Find("Fanna").GetComponent<Character>();
        Character gomez = GameObject.Find("Gomez").GetComponent<Character>();
        GeneralItem hat = GameObject.Find("Gomez_Hat").GetComponent<GeneralItem>();
        gomez.RemoveHat(hat.gameObject);
        CharacterHandSurface left = GameObject.Find("Character_Fanna_LeftHand").GetComponent<CharacterHandSurface>();
        left.AddToSurface(hat, left.transform.position.y);
        Host.RunFor(0.5f);
        Console.WriteLine("park: left " + fanna.ItemInLeftHand + " pos " + fanna.transform.position + " hand " + left.transform.position + " hat " + hat.transform.position);
        GameObject bo = CharacterScene.MakeCharacter<DraggableCharacter>("Bo", ParkScene.Floor, 2f, -5f, 1f).gameObject;
        TravelObjectsHandler.Instance.HandleObjectSceneAddition(bo.GetComponent<DraggableItem>(), "Prefabs/Characters/Bo");
        Host.RunFor(0.2f);
        TravelObjectsHandler.Instance.OnLeaveScene();
        Application.LoadLevel("Store");
        Host.RunFor(0.5f);
        fanna = GameObject.Find("Fanna").GetComponent<Character>();
        Console.WriteLine("store: left " + fanna.ItemInLeftHand + " pos " + fanna.transform.position + " local " + fanna.transform.localPosition + " parent " + fanna.transform.parent.name);
        GameObject b = GameObject.Find("Bo");
        Console.WriteLine("bo " + b.transform.parent.name + " " + b.transform.position);
        GameObject g = GameObject.Find("Gomez_Hat");
        Console.WriteLine("hat " + (g ? g.transform.parent.name + " " + g.transform.position : "none"));
        Console.WriteLine("exc " + Host.LastException);
    }
}
