/*
 * Declares the Moment enum: nine named values, implicitly numbered from zero in the listed order.
 */
using UnityEngine;
using BepInEx.Configuration;
using UnboundLib;
using UnboundLib.Cards;
using HarmonyLib;
using BepInEx;
using TordeMex.Challenges;

namespace TordeMex
{
    public enum Moment
    {
        Clutch,
        LastBullet,
        ParryGod,
        HypeTrain,
        MainCharacter,
        LowDiff,
        ComebackKid,
        GravityCrush,
        GravityWell
    }
}
