using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GameUtil
{
    /// <summary>
    /// A date field of the info panels. Clicking it opens its picker (child 0), whose buttons move the
    /// day; date is the day in the form the history and report requests take.
    /// </summary>
    public class CalendarController : MonoBehaviour, IPointerClickHandler
    {
        public GameObject picker;
        public Button prevDayBtn;
        public Button nextDayBtn;
        public Text dateTxt;

        DateTime day = DateTime.Today;

        /// <summary>
        /// Milliseconds from 1970 to the day's midnight, as the panels send today by default.
        /// </summary>
        public string date
        {
            get { return (day - new DateTime(1970, 1, 1)).TotalMilliseconds.ToString("####"); }
        }

        /// <summary>
        /// The day as it is printed on a report.
        /// </summary>
        public string dateM
        {
            get { return day.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture); }
        }

        void Awake()
        {
            prevDayBtn.onClick.AddListener(() => SetDay(day.AddDays(-1)));
            nextDayBtn.onClick.AddListener(() => SetDay(day.AddDays(1)));
            picker.SetActive(false);
            SetDay(day);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            picker.SetActive(!picker.activeSelf);
        }

        public void Reset()
        {
            SetDay(DateTime.Today);
        }

        void SetDay(DateTime d)
        {
            day = d;
            dateTxt.text = dateM;
        }
    }
}
