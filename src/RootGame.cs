/*
 * Serializable wrapper around a list of Game entries named games.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootGame
{
    public List<Game> games;
}
