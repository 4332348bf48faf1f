/*
 * Boots TV_Test with the Game1Scenes builder and checks the country drop-down. Rows appear in
 * insertion order, tapping the menu opens its background, and tapping a row sets the header text,
 * the menu's selection and the static current country.
 */
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;
using Xunit;
using static Game.Tests.Game1Scenes;

namespace Game.Tests
{
    public class Game1DropDownTests
    {
        /// <summary>Also catches the header showing the row's object name ("Pais2") instead of its country.</summary>
        [Fact]
        public void RowsAddedInOrder_PickingRowSelectsItsCountry()
        {
            Harness.Boot("TV_Test", Build);
            // Two frames let the menu add its rows before they are read.
            Harness.Frames(2);
            Transform content = Get("dropdownmenu/Content").transform;
            Assert.Equal(new[] { "PERU", "BOLIVIA", "ARGENTINA", "COLOMBIA" }, Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<TextMesh>().text));
            // Each row sits 2 units below the previous one: row i is at y = -2i.
            Assert.Equal(new[] { 0f, -2f, -4f, -6f }, Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).localPosition.y));

            Tap("dropdownmenu");
            Assert.True(Active("dropdownmenu/ContentBg"));
            // The row object named Pais2 carries ARGENTINA, whose id is 3.
            Tap(NUnityUtils.GetChildFromParent(content.gameObject, "Pais2"));
            Assert.Equal("ARGENTINA", Text("dropdownmenu/Header"));
            Assert.Equal(3, Get("dropdownmenu").GetComponent<DropDownMenuClass>().GetSelection().GetId());
            Assert.Equal(3, TV_StaticSettings.CurrentCountry.GetId());
        }
    }
}
