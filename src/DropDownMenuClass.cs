/*
 * Builds a drop-down list of countries from a row template and tracks the chosen one. Init must
 * run before anything else: it creates the lists, finds the child objects by name, and hides the
 * camera, background and template. AddRow clones the template for each country and records a
 * stacked position, which ComputeRowsLocalPositions then applies. ToogleDisplayHide switches the
 * list on and off, and choosing a country goes through SetSelectedCountry, which also writes the
 * global current country.
 */
using UnityEngine;
using System.Collections.Generic;
using Scripts.com.game.trivia_engine.configuration;
using Assets.Scripts.com.dravazo.framewok.utils;

public class DropDownMenuClass : MonoBehaviour {

    public List<GameObject> Rows;
    /// <summary>
    /// Kept parallel to Rows: the country at index i belongs to Rows[i], since AddRow appends to
    /// both.
    /// </summary>
    private List<Country> countries;
    public string Header_Text;
    public Font Custom_Font;
    public Color Custom_Color;
    private bool isListDisplayed;
    private Vector3 OriginalRowPos;

    private Country selection;
    private GameObject mRowFormat;
    public GameObject Content;
    private GameObject mContentBg;
    private GameObject mComboBoxCamera;
    /// <summary>
    /// Target local position of each row, indexed like Rows; only ComputeRowsLocalPositions applies
    /// these values.
    /// </summary>
    private List<Vector3> mRowsLocalPosition;
    public GameObject Up;
    public GameObject Down;
    public GameObject LittleDownIcon;
    public GameObject HeaderText;

    /// <summary>
    /// Picks the country of the row whose object name equals the title and shows its name in the
    /// header. AddRow fills Rows and countries together, so index i matches in both. If no row
    /// matches, the selection is left unchanged.
    /// </summary>
    public void SetSelectedCountryText(string title)
    {
        for (int i = 0; i < Rows.Count; i++)
        {
            if (Rows[i].name == title)
            {
                SetSelectedCountry(countries[i].GetId(), countries[i].GetName());
            }
        }
    }

    /// <summary>
    /// Builds a new Country from the given id and name, stores it both as
    /// TV_StaticSettings.CurrentCountry and as the local selection, and writes the name into the
    /// header text.
    /// </summary>
    public void SetSelectedCountry(int idCountry, string countryName)
    {
        Country c = new Country(idCountry, countryName);
        TV_StaticSettings.CurrentCountry = c;
        HeaderText.GetComponent<TextMesh>().text = countryName;
        selection = c;
    }

    public Country GetSelection()
    {
        return selection;
    }

    public void Init()
    {
        Rows = new List<GameObject>();
        countries = new List<Country>();
        mRowsLocalPosition = new List<Vector3>();
        isListDisplayed = false;
        mRowFormat = NUnityUtils.GetChildFromParent(gameObject, "RowFormat");
        Content = NUnityUtils.GetChildFromParent(gameObject, "Content");
        mContentBg = NUnityUtils.GetChildFromParent(gameObject, "ContentBg");
        // Found by a scene-wide name lookup rather than among this object's children.
        mComboBoxCamera = GameObject.Find("ComboBoxCamera");
        Up = NUnityUtils.GetChildFromParent(mContentBg, "Up");
        Down = NUnityUtils.GetChildFromParent(mContentBg, "Down");
        LittleDownIcon= NUnityUtils.GetChildFromParent(gameObject, "DownActive");
        HeaderText = NUnityUtils.GetChildFromParent(gameObject, "Header");

        // Starts collapsed: camera and background hidden, and the template hidden so only its
        // clones are ever shown.
        mComboBoxCamera.SetActive(false);
        mContentBg.SetActive(false);
        mRowFormat.SetActive(false);
    }

    /// <summary>
    /// Moves each row to the local position AddRow recorded for it, so call it after the AddRow
    /// calls; a row added later stays at its instantiated position until this runs again.
    /// </summary>
    public void ComputeRowsLocalPositions()
    {
        for (int i = 0; i < Rows.Count; i++)
        {
            Rows[i].transform.localPosition = mRowsLocalPosition[i];
        }
    }

    /// <summary>
    /// Chooses the branch from isListDisplayed, which DisplayList and HideList keep in step with
    /// what is shown.
    /// </summary>
    public void ToogleDisplayHide()
    {
        if (isListDisplayed)
        {
            HideList();
        }
        else
        {
            DisplayList();
        }
    }

    private void DisplayList()
    {
        mComboBoxCamera.SetActive(true);
        Content.SetActive(true);
        mContentBg.SetActive(true);
        isListDisplayed = true;
    }

    public void HideList()
    {
        mComboBoxCamera.SetActive(false);
        mContentBg.SetActive(false);
        Content.SetActive(false);
        isListDisplayed = false;
    }

    public void AddRow(Country country)
    {
        countries.Add(country);
        // The country is appended before the row exists, but each call grows both lists by one,
        // keeping their indices aligned.
        GameObject row = (GameObject)Instantiate(mRowFormat);
        row.SetActive(true);
        // Uses the count before this row is added, giving Pais0, Pais1 and so on;
        // SetSelectedCountryText looks rows up by these names.
        row.name = "Pais" + (Rows.Count).ToString();
        row.GetComponent<TextMesh>().text = country.GetName();
        // Parented under Content, so activating or deactivating Content shows or hides every row
        // with it.
        row.transform.parent = Content.transform;
        // Rows.Count is still the old count here, so row i gets y = -2 * i: the first row sits at
        // 0, the third at -4.
        mRowsLocalPosition.Add(new Vector3(0, Rows.Count * -2, 0));
        Rows.Add(row);
    }
}
