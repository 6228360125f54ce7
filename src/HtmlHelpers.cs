/*
 * Wraps text in bracketed colour markup. ColourTagStart turns the colour's RGB channels into a
 * six-digit hex tag, and ColourTagEnd closes it with [-].
 */
using System;
using UnityEngine;

public static class HTMLHelpers
{
    public static string Colour(string text, Color colour)
    {
        return ColourTagStart(colour) + text + ColourTagEnd();
    }

    private static string ColourTagStart(Color colour)
    {
        // Each 0..1 channel is scaled to 0..255 and cast to byte, and alpha is dropped.
        // BitConverter writes the bytes as dash-separated hex pairs, which Replace joins, so red
        // gives [FF0000].
        byte[] colorBytes = new byte[] { (byte)(colour.r * 255.0f), (byte)(colour.g * 255.0f), (byte)(colour.b * 255.0f) };
        return "[" + BitConverter.ToString(colorBytes).Replace("-", String.Empty) + "]";
    }

    private static string ColourTagEnd()
    {
        return "[-]";
    }
}
