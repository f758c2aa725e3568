/*
 * An empty attribute with no members, placed on types and members as a marker.
 */
using System;

public sealed class ToLuaMenu:Attribute
{
}
