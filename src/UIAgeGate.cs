/*
 * Age gate where the user picks a month and a year on two vertical scroll snaps. Each selection
 * change resets the old item's colour and scale, highlights the new one with DOTween, and stores
 * the chosen value. Start wires the listeners, fills the years from 1900 to the current year and,
 * after the end of the frame, jumps to screen 100. OK compares the first of the chosen month with
 * today minus 13 years and opens either the consent popup or the blocking popup. The consent
 * button stays off until its toggle is ticked, and clicking it raises AgeVerificationPassed.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class UIAgeGate : MonoBehaviour
{
    [SerializeField] private VerticalScrollSnap _monthScrollSnap;
    [SerializeField] private VerticalScrollSnap _yearScrollSnap;
    [SerializeField] private Transform _yearScrollSnapContent;
    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _selectedColor;
    [SerializeField] private float _scaleTime;
    [SerializeField] private float _selectedScale = 1.1f;
    [SerializeField] private GameObject _yearPrefab;
    [SerializeField] private Button _okButton;
    [SerializeField] private GameObject _consentPopup;
    [SerializeField] private Toggle _consentToggle;
    [SerializeField] private Button _consentButton;
    [SerializeField] private GameObject _stoneWallPopup;
    [SerializeField] private CanvasGroup _canvasGroup;

    /// <summary>
    /// Defaults used by IsOldEnough until a selection event overwrites them.
    /// </summary>
    private int _selectedMonth = 1;
    private int _selectedYear = 2000;
    /// <summary>
    /// Both previous indexes start at 0, so the first change un-highlights child 0.
    /// </summary>
    private int _previousMonthIndex;
    private int _previousYearIndex;


    #region events

    private event Action _ageVerificationPassed;

    public event Action AgeVerificationPassed
    {
        add => _ageVerificationPassed += value;
        remove => _ageVerificationPassed -= value;
    }

    private void RaiseAgeVerificationPassed()
    {
        _ageVerificationPassed?.Invoke();
    }

    #endregion events


    #region UnityFunctions

    private IEnumerator Start()
    {
        _monthScrollSnap.OnSelectionPageChangedEvent.AddListener(OnMonthSelectionChanged);
        // Called directly so the starting month is stored and highlighted before any scroll
        // happens.
        OnMonthSelectionChanged(_monthScrollSnap.StartingScreen);
        _yearScrollSnap.OnSelectionPageChangedEvent.AddListener(OnYearSelectionChanged);
        PopulateYearSelection();
        yield return new WaitForEndOfFrame();
        // Runs only after the end of the frame, once the year children have been added; the year
        // itself is read from the label text, so no order of children is assumed here.
        _yearScrollSnap.GoToScreen(100);
        _okButton.onClick.AddListener(OnClickedOk);
        _consentButton.onClick.AddListener(RaiseAgeVerificationPassed);
        _consentToggle.onValueChanged.AddListener(ConsentToggleChanged);
        // Starts disabled; ConsentToggleChanged makes it follow the toggle.
        _consentButton.interactable = false;
    }

    #endregion UnityFunctions


    #region PublicFunctions

    public void Show()
    {
        _canvasGroup.alpha = 1f;
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;
    }

    #endregion PublicFunctions


    #region PrivateFunctions

    private void PopulateYearSelection()
    {
        int currentYear = System.DateTime.Now.Year;
        int startYear = 1900;
        for (int i = startYear; i <= currentYear; i++)
        {
            var newChild = Instantiate(_yearPrefab);
            newChild.GetComponentInChildren<TextMeshProUGUI>().text = i.ToString();
            _yearScrollSnap.AddChild(newChild);
        }
    }

    private void OnMonthSelectionChanged(int index)
    {
        // this additional calculation is required because of the way the content is added to the vsscroll
        _selectedMonth = 12 - index;
        var previouslySelectedObject = _monthScrollSnap.ChildObjects[_previousMonthIndex];
        var selectedObject = _monthScrollSnap.ChildObjects[index];
        SetSelected(previouslySelectedObject, selectedObject);
        _previousMonthIndex = index;
    }

    private void OnYearSelectionChanged(int index)
    {
        var previouslySelectedObject = _yearScrollSnap.ChildObjects[_previousYearIndex];
        var selectedObject = _yearScrollSnap.ChildObjects[index];
        SetSelected(previouslySelectedObject, selectedObject);
        // int.Parse throws if a label is not a plain number; the labels made in
        // PopulateYearSelection always are.
        _selectedYear = int.Parse(selectedObject.GetComponentInChildren<TextMeshProUGUI>().text);
        _previousYearIndex = index;
    }

    private void SetSelected(GameObject previouslySelectedObject, GameObject selectedObject)
    {
        previouslySelectedObject.GetComponentInChildren<TextMeshProUGUI>().color = _defaultColor;
        // Both tweens last _scaleTime, so the old item shrinks back to 1 while the new one grows
        // to _selectedScale.
        previouslySelectedObject.transform.DOScale(1, _scaleTime);

        selectedObject.GetComponentInChildren<TextMeshProUGUI>().color = _selectedColor;
        selectedObject.transform.DOScale(_selectedScale, _scaleTime);
    }

    // called when the ok button is clicked
    private void OnClickedOk()
    {
        if (IsOldEnough())
        {
            Debug.Log("Is Old Enough. Show consent");
            _consentPopup.SetActive(true);
        }
        else
        {
            Debug.Log("Is not old enough! Show Block");
            _stoneWallPopup.SetActive(true);
        }
    }

    private bool IsOldEnough()
    {
        // Only year and month are chosen, so the day is fixed to 1. For example, picking the
        // current month 13 years back gives day 1 of that month, which is on or before today minus
        // 13 years and passes; picking the next month fails.
        var selectedDate = new DateTime(_selectedYear, _selectedMonth, 1);
        var minimumDate = DateTime.Now.AddYears(-13);

        return selectedDate <= minimumDate;
    }

    private void ConsentToggleChanged(bool isActive)
    {
        _consentButton.interactable = isActive;
    }

    #endregion PrivateFunctions
}
