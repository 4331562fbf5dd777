/*
 * Runs one stage of a line-tracing puzzle. SetUpStage rebuilds the point and line objects from
 * SceneData.StageInfo. Update turns a held pointer, dragged from the current point along a
 * drawable line, into steps of playerRoute, and a route as long as the stage hint list ends the
 * stage. Clearing plays point effects, records metrics and GAWrapper events, then shows the result
 * dialog and possibly a clear dialog whose buttons lead to OnCloseAllDialog. Hints reveal route
 * numbers three hint points at a time. playerRoute, nowPointController, ClearFlag, UseHintCount
 * and the result dialog fields are shared by all of these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using Main.Common;
using Main.Data;
using GeneralAds.Common;

namespace Main.Game
{
	public class GameRootController : MonoBehaviour
	{
		/// <summary>
		/// Replaced by SceneData.StageInfo on every setup, and DrawStage then overwrites its points
		/// list with points derived from its lines.
		/// </summary>
		[SerializeField] private StageInfo currentStageInfo;
		[SerializeField] private Image buttonsBGImage;
		[SerializeField] private OrderAdjuster orderAdjuster;
		[SerializeField] private Transform currentPointRoot;
		[SerializeField] private GameObject currentPointPrefab;
		[SerializeField] private Image drawLineImage;
		[SerializeField] public GameObject pointsRootObject;
		[SerializeField] public GameObject linesRootObject;
		[SerializeField] public GameObject pointPrefab;
		[SerializeField] public GameObject normalLinePrefab;
		[SerializeField] public GameObject onewayLinePrefab;
		[SerializeField] public GameObject twiceLinePrefab;
		[SerializeField] public GameObject flashPrefab;
		[SerializeField] private GameHeader basicHeader;
		[SerializeField] private GameHeader luminousHeader;

		/// <summary>
		/// Static, so all instances share it; each Awake rebuilds it from that instance's prefabs,
		/// and DrawStage looks up a prefab by each line's type.
		/// </summary>
		private static Dictionary<LineInfo.Type, GameObject> linePrefabMap;
		/// <summary>
		/// Reset only in NextGameProcess and not in Reset, so hints already revealed are shown
		/// again after a retry through ShowCurrentHintPoints.
		/// </summary>
		public int UseHintCount { get; private set; }
		/// <summary>
		/// The point a drag continues from; Update sets it to null when the button is released and
		/// restores it from the end of playerRoute on a later frame.
		/// </summary>
		public PointController nowPointController;
		/// <summary>
		/// Points in the order they were reached; the start point is added together with the first
		/// traced line, so a non-empty route holds one more point than the lines drawn.
		/// </summary>
		public List<PointController> playerRoute = new List<PointController>();
		public List<PointController> pointControllers = new List<PointController>();
		public List<LineController> lineControllers = new List<LineController>();
		private List<PointController> hintPointControllers;
		/// <summary>
		/// Once set by StageClear, Update only hides the draw line until SetUpStage clears it
		/// again.
		/// </summary>
		private bool clearFlag;
		private CurrentPoint currentPoint;
		private ClearDialogController.ClearDialogType resultDialogType;
		private ResultDialogController resultDialogController;
		private CanvasRenderer drawLineImageRenderer;
		/// <summary>
		/// Together with the next two fields, feeds PastTimeSec, which leaves out time spent with
		/// the application paused.
		/// </summary>
		private float startStageTimeSec;
		private float suspendTimeSecTotal;
		private float onPauseTimeSec;
		private RectTransform pointRootRectTrans;
		[SerializeField] public List<PointInfo> CurrentHint;
		/// <summary>
		/// Lazily caches the pointsRoot RectTransform on first use.
		/// </summary>
		RectTransform PointRootRectTrans { get { return pointRootRectTrans == null ? pointRootRectTrans = pointsRootObject.transform as RectTransform : pointRootRectTrans; } }
		/// <summary>
		/// Points to the header visible for the current world, so IsDrawableArea tests the header
		/// the player actually sees.
		/// </summary>
		RectTransform HeaderRect { get { return headerRect; } }
		private RectTransform headerRect;
		RectTransform ButtonsBGImageTransform { get { return buttonsBGImageTransform == null ? buttonsBGImageTransform = buttonsBGImage.GetComponent<RectTransform>() : buttonsBGImageTransform; } }
		RectTransform buttonsBGImageTransform;

		/// <summary>
		/// ポイントの中心からのマウス座標の位置を返します
		/// </summary>
		/// <value>The point root ss mouse position.</value>
		Vector3 PointRootSSMousePosition {
			// Returns the mouse in the local space of pointsRoot, the same space as each point's
			// localPosition, so Update can compare the two directly.
			get {
				Vector2 pos;
				RectTransformUtility.ScreenPointToLocalPointInRectangle (PointRootRectTrans, Input.mousePosition, Camera.main, out pos);
				return pos;
			}
		}

		ResultDialogController.Type DialogTypeByRemoveAds {
			get {
				// NoAd when the player owns either the remove-ads item or the complete pack,
				// otherwise Ad.
				var itemInfo = ItemPersistanceInfo.Instance;
				return (itemInfo.HasRemoveAdsItem || itemInfo.HasCompletePackItem) ? ResultDialogController.Type.NoAd :  ResultDialogController.Type.Ad;
			}
		}

		public bool ClearFlag { get { return clearFlag; } private set { clearFlag = value; } }

		/// <summary>
		/// Creates the current-point marker and caches the draw line's renderer, which HideDrawLine
		/// and ShowDrawLineIfHidden use to toggle visibility by alpha instead of deactivating the
		/// object.
		/// </summary>
		private void Awake()
		{
			var currentPointObject = Instantiate(currentPointPrefab, currentPointRoot, false);
			currentPoint = currentPointObject.GetComponent<CurrentPoint>();
			currentPoint.Play();

			drawLineImageRenderer = drawLineImage.GetComponent<CanvasRenderer>();
			linePrefabMap = new Dictionary<LineInfo.Type, GameObject> {
				{ LineInfo.Type.Normal, normalLinePrefab },
				{ LineInfo.Type.OneWay, onewayLinePrefab },
				{ LineInfo.Type.Twice, twiceLinePrefab }
			};
		}

		/// <summary>
		/// Both headers' pause buttons lead to the same pause dialog; headerRect starts on the
		/// basic header until SetUpStage picks one.
		/// </summary>
		private void Start()
		{
			basicHeader.OnPauseClickAsObservable().Subscribe(_ => OnPasueClick());
			luminousHeader.OnPauseClickAsObservable().Subscribe(_ => OnPasueClick());
			headerRect = basicHeader.Rect;
		}

		/// <summary>
		/// Stores the time the pause began and, on resume, adds the paused span to
		/// suspendTimeSecTotal; for example a pause at 50s and a resume at 80s adds 30s.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if(pauseStatus) {
				onPauseTimeSec = Time.realtimeSinceStartup;
			} else {
				suspendTimeSecTotal += Time.realtimeSinceStartup - onPauseTimeSec;
				onPauseTimeSec = 0;
			}
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			// The shield is hidden before deactivating, so one left up by an unfinished animation
			// does not outlive the game view.
			SceneData.HideShield();
			gameObject.SetActive(false);
		}

		public void NextGame()
		{
			StartCoroutine(NextGameProcess());
		}

		/// <summary>
		/// Restarts the timer and hint count before building the stage, then spreads the ad load
		/// and tracking over the following frames.
		/// </summary>
		IEnumerator NextGameProcess()
		{
			suspendTimeSecTotal = 0;
			startStageTimeSec = Time.realtimeSinceStartup;
			UseHintCount = 0;
			yield return null;
			SetUpStage();
			StartAnimation();
			yield return null;
			AdSwitcher.LoadRectangle();
			yield return null;
			TrackingStartGame();
		}

		/// <summary>
		/// Logs use one-based world, area and stage numbers. The day's start count is checked
		/// before the new start record is added, so today_first_play_stage fires only for the first
		/// start of the day.
		/// </summary>
		static void TrackingStartGame()
		{
			var worldNumber = SceneData.Instance.WorldNumber + 1;
			var areaNumber = SceneData.AreaNumber + 1;
			var stageNumber = SceneData.StageNumber + 1;

			GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.play_stage, worldNumber, areaNumber, stageNumber);

			var metricsInfo = MetricsPersistanceInfo.Instance;
			int dayCount = metricsInfo.GetDayCountFromFirstBoot(DateTime.UtcNow);

			if(metricsInfo.StageStartCountOfDay(dayCount) == 0) {
				GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.today_first_play_stage, worldNumber, areaNumber, stageNumber);
			}
			metricsInfo.AddStageStartRecord(DateTime.UtcNow, worldNumber, areaNumber, stageNumber);
			metricsInfo.Save();
		}

		/// <summary>
		/// Rebuilds the same stage without touching the timer or UseHintCount, and re-shows the
		/// revealed hint numbers once the intro animation ends.
		/// </summary>
		public void Reset()
		{
			SetUpStage();
			StartAnimation(ShowCurrentHintPoints);
			GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.reset_stage, SceneData.Instance.WorldNumber + 1,
			                        SceneData.AreaNumber + 1, SceneData.StageNumber + 1);
		}

		/// <summary>
		/// Clears the route and flags first, then configures header and colors, and only then tears
		/// down and redraws the stage objects; the shield shown here is hidden one frame after
		/// DrawStage.
		/// </summary>
		void SetUpStage()
		{
			SceneData.ShowShield();

			playerRoute.Clear();
			pointControllers.Clear();
			lineControllers.Clear();
			nowPointController = null;

			ClearFlag = false;
			SceneData.ColorData.Reset();

			var worldNumber = SceneData.Instance.WorldNumber;
			var areaNumber = SceneData.AreaNumber;
			var stageNumber = SceneData.StageNumber;
			var colorData = SceneData.ColorData;

			// World 0 uses the basic header tinted with the area color; any other world uses the
			// luminous header, which also shows whether this stage was cleared before.
			if (worldNumber == 0) {
				basicHeader.SetActive(true);
				luminousHeader.SetActive(false);
				basicHeader.Set(areaNumber, stageNumber);
				basicHeader.SetBgColor(colorData.GetAreaColor(worldNumber, areaNumber));
				headerRect = basicHeader.Rect;
			} else {
				basicHeader.SetActive(false);
				luminousHeader.SetActive(true);
				luminousHeader.Set(areaNumber, stageNumber);
				var stageClearPInfo = StageClearPersistanceInfo.Instance;
				luminousHeader.SetClear(stageClearPInfo.IsClearStage(worldNumber, areaNumber, stageNumber));
				headerRect = luminousHeader.Rect;
			}
			buttonsBGImage.color = colorData.GetAreaColor(worldNumber, areaNumber);
			currentStageInfo = SceneData.StageInfo;
			drawLineImage.color = colorData.GetDrawLineColor();
			currentPoint.Color = colorData.GetPointColor();

			// HideDrawLine and OnPlayerRouteChange reset the drag line and hide the current-point
			// marker for the now empty route; ClearStage must run before DrawStage so old objects
			// are destroyed before new ones are added.
			HideDrawLine();
			OnPlayerRouteChange();
			DisposeDialog();
			Tutorial();
			ClearStage();
			DrawStage();
		}

		void DisposeDialog()
		{
			resultDialogController = null;
			resultDialogType = ClearDialogController.ClearDialogType.None;
		}

		void ClearStage()
		{
			orderAdjuster.Clear();
			pointsRootObject.transform.DestroyChildren();
			linesRootObject.transform.DestroyChildren();
		}

		/// <summary>
		/// Derives points from the stage lines, creates one point object per point and one line
		/// object per line, then links each line to the point controllers at its ends.
		/// </summary>
		void DrawStage()
		{
			currentStageInfo.points = PointManager.CreatePointsFromLines(currentStageInfo.lines);
			var points = currentStageInfo.points;
			for (int i = 0; i < points.Count; i++) {
				var point = points[i];
				GameObject pointObject = Instantiate(pointPrefab);
				pointObject.transform.localPosition = point.position;
				pointObject.transform.SetParent(pointsRootObject.transform, false);
				var pointController = pointObject.GetComponent<PointController>();
				pointController.pointInfo = point;
				pointControllers.Add(pointController);
			}

			var lines = currentStageInfo.lines;
			for (int i = 0; i < lines.Count; i++) {
				var line = lines[i];
				GameObject lineObject = Instantiate(linePrefabMap[line.type]);
				lineObject.name = "line" + i;
				lineObject.transform.SetParent(linesRootObject.transform, false);
				// The last argument is only passed here; the drag line in Update uses the overload
				// without it.
				LineManager.SetLineTransform(lineObject.transform as RectTransform, line.beginPosition, line.endPosition, 3);
				var lineController = lineObject.GetComponent<LineController>();
				lineController.lineInfo = line;
				lineControllers.Add(lineController);
				orderAdjuster.AddLine(lineController);
				// A line joins a point's list only when the point sits at one end and its
				// PointInfo has a line toward the other end; Update only looks for candidate lines
				// in that list.
				foreach (var pointController in pointControllers) {
					var pointInfo = pointController.pointInfo;
					if (pointInfo.position == lineController.lineInfo.beginPosition) {
						if(pointInfo.GetLine(lineController.lineInfo.endPosition) != null) {
							pointController.lineControllers.Add(lineController);
						}
					} else if (pointInfo.position == lineController.lineInfo.endPosition) {
						if(pointInfo.GetLine(lineController.lineInfo.beginPosition) != null) {
							pointController.lineControllers.Add(lineController);
						}
					}
				}
			}
			// Ordering is deferred to the next frame, and the shield shown in SetUpStage stays up
			// until then.
			Observable.NextFrame().Subscribe(_ => {
				orderAdjuster.OrderAll();
				SceneData.HideShield();
			}).AddTo(this);
		}

		/// <summary>
		/// The three checks are independent, so more than one tutorial dialog can be requested for
		/// the same stage; each history entry is saved only when its dialog's callback runs.
		/// </summary>
		static void Tutorial()
		{
			var applicationPersistanceInfo = ApplicationPersistanceInfo.Instance;

			if (SceneData.IsFirstStageOfAll &&
				!applicationPersistanceInfo.HasTutorialHistory(TutorialType.Normal)) {

				SceneData.DialogManager.ShowTutorialDialog(TutorialType.Normal, () => {
					applicationPersistanceInfo.AddTutorialHistory(TutorialType.Normal);
					applicationPersistanceInfo.Save(isSyncImmediately: false);
				});
			}

			if (SceneData.IsFirstStageOfMultiLine &&
				!applicationPersistanceInfo.HasTutorialHistory(TutorialType.MultiLine)) {
				
				SceneData.DialogManager.ShowTutorialDialog(TutorialType.MultiLine, () => {
					applicationPersistanceInfo.AddTutorialHistory(TutorialType.MultiLine);
					applicationPersistanceInfo.Save(isSyncImmediately: false);
				});
			}

			if(SceneData.IsFirstStageOfOneWay && 
				!applicationPersistanceInfo.HasTutorialHistory(TutorialType.OneWay)) {

				SceneData.DialogManager.ShowTutorialDialog(TutorialType.OneWay, () => {
					applicationPersistanceInfo.AddTutorialHistory(TutorialType.OneWay);
					applicationPersistanceInfo.Save(isSyncImmediately: false);
				});
			}
		}

		/// <summary>
		/// All points scale in and all lines fade in over 0.8 seconds; the shield is hidden and
		/// onComplete runs once every animation has reported completion.
		/// </summary>
		void StartAnimation(Action onComplete = null)
		{
			SceneData.ShowShield();
			var duration = 0.8f;
			var observables = new List<IObservable<Unit>>();
			pointControllers.ForEach(pointController => {
				pointController.ScaleInAnimation(duration, Ease.OutCubic);
				observables.Add(pointController.OnAnimationCompleteAsObservable());
			});
			lineControllers.ForEach(lineController => {
				lineController.FadeInAnimation(duration, Ease.OutCubic);
				observables.Add(lineController.OnAnimationCompleteAsObservable());
			});
			Observable.WhenAll(observables).Subscribe(_ => {
				SceneData.HideShield();
				if (onComplete != null) {
					onComplete();
				}
			});
		}

		/// <summary>
		/// Each early return hides the draw line; the order matters, because a cleared stage or a
		/// pointer over the header or button bar must never extend the route.
		/// </summary>
		void Update()
		{
			if (ClearFlag) {
				HideDrawLine();
				return;
			}

			if (!IsDrawableArea()) {
				HideDrawLine();
				return;
			}

			// When the route is non-empty, the drag resumes from its last point on the next frame;
			// with an empty route nothing here sets nowPointController.
			if (nowPointController == null) {
				if (playerRoute.Count > 0) {
					nowPointController = playerRoute.Last();
				}
				HideDrawLine();
				return;
			}

			// Releasing the button drops the current point, so the next press resumes through the
			// branch above.
			if (!Input.GetMouseButton(0)) {
				SceneData.GameRootController.nowPointController = null;
				HideDrawLine();
				return;
			}
			ShowDrawLineIfHidden();
			Vector3 mousePosition = PointRootSSMousePosition;
			LineManager.SetLineTransform(drawLineImage.rectTransform, nowPointController.transform.localPosition, mousePosition);

			// Picks, among lines drawable from the current point, the one whose direction from the
			// point is closest to the pointer direction, within 10 degrees; for example angles of
			// 4 and 7 degrees select the 4-degree line.
			LineController selectedLine = null;
			float contactAngle = 0.0f;
			foreach (var lineController in nowPointController.lineControllers) {
				if (!lineController.CanDraw(nowPointController.pointInfo)) {
					continue;
				}
				// The line direction is taken toward the line object's own localPosition, not
				// toward its far endpoint.
				float angle = Vector2.Angle(lineController.transform.localPosition - nowPointController.transform.localPosition, mousePosition - nowPointController.transform.localPosition);
				if (angle < 10) {
					if (selectedLine == null) {
						selectedLine = lineController;
						contactAngle = angle;
					} else {
						if (angle < contactAngle) {
							selectedLine = lineController;
							contactAngle = angle;
						}
					}
				}
			}
			// Every drawable line except the selected one has its partial drawing reset to 0; only
			// the selected line can advance the route.
			PointController pointController = null;
			foreach (var lineController in nowPointController.lineControllers) {
				if (!lineController.CanDraw(nowPointController.pointInfo)) {
					continue;
				}
				if (selectedLine != lineController) {
					lineController.DrawLine(0);
					continue;
				}
				var line = lineController.lineInfo;
				Vector2 init = line.beginPosition;
				Vector2 last = line.endPosition;
				bool reverse = false;
				// When the current point lies on the line's end, the line is traced from end to
				// begin and DrawLine receives reverse = true.
				if (Vector2.Distance(nowPointController.transform.localPosition, line.endPosition) < 0.0001f) {
					init = line.endPosition;
					last = line.beginPosition;
					reverse = true;
				}
				// The line is completed only past 90 percent of its length; for a line of length
				// 100, a pointer 95 away from the start gives 0.95 and commits, while 85 away
				// gives 0.85 and waits.
				float ratio = Vector3.Distance(init, mousePosition) / Vector3.Distance(init, last);
				if (ratio <= 0.90f) {
					continue;
				}
				// Finds the point controller at the far end; the 0.0001 tolerance absorbs float
				// error in positions.
				foreach (var pc in pointControllers) {
					if (Vector2.Distance(pc.transform.localPosition, last) < 0.0001f) {
						pointController = pc;
						break;
					}
				}
				// The start point enters the route only with the first completed line.
				if (playerRoute.Count == 0) {
					AddPlayerRoute(nowPointController);
				}
				AddPlayerRoute(pointController);
				nowPointController = pointController;
				lineController.DrawLine(1, reverse);
				lineController.drawLineCount++;
				// The clear test compares route length with the hint length; for a hint of 6
				// points, the stage clears when the route reaches 6 points, after 5 lines.
				if (playerRoute.Count == SceneData.StageInfo.hint.Count) {
					SoundManager.Instance.PlaySE(SoundManager.SEType.ConnectAll);
					StageClear();
				} else {
					SoundManager.Instance.PlaySE(SoundManager.SEType.ConnectOne);
					if (nowPointController != null) {
						PointEffect(nowPointController.transform, false);
						Observable.NextFrame().Subscribe(_ => {
							orderAdjuster.OrderAll();
						}).AddTo(this);
					}
				}
				// At most one line is completed per frame.
				break;
			}
		}

		/// <summary>
		/// 非表示なら表示する
		/// </summary>
		void ShowDrawLineIfHidden()
		{
			// Restores full alpha only when the line is currently hidden.
			if (Mathf.Approximately(drawLineImageRenderer.GetAlpha(), 0.0f)) {
				drawLineImageRenderer.SetAlpha(1.0f);
			}
		}

		void HideDrawLine()
		{
			drawLineImageRenderer.SetAlpha(0.0f);
		}

		/// <summary>
		/// Sets ClearFlag before the animation so Update stops extending the route immediately;
		/// clear_time is logged in whole seconds from PastTimeSec.
		/// </summary>
		void StageClear()
		{
			ClearFlag = true;
			ClearAnimation();
			var worldNumber = SceneData.Instance.WorldNumber + 1;
			var areaNumber = SceneData.AreaNumber + 1;
			var stageNumber = SceneData.StageNumber + 1;

			var metricsInfo = MetricsPersistanceInfo.Instance;
			metricsInfo.AddStageClearRecord(DateTime.UtcNow, worldNumber, areaNumber, stageNumber);

			GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.clear_stage, worldNumber, areaNumber, stageNumber);
			GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.clear_time, worldNumber, areaNumber, stageNumber, PastTimeSec());
			metricsInfo.Save();
		}

		long PastTimeSec()
		{
			// Elapsed real time minus paused time, truncated; a start at 10s, a current time of
			// 100s and 30s paused give 60.
			return (long)(Time.realtimeSinceStartup - startStageTimeSec - suspendTimeSecTotal);
		}

		public void ShowHint()
		{
			// Each use reveals the next three hint points; the value is taken before the
			// increment, so the second use gives 3 and reveals hint indices 3 to 5, shown as
			// numbers 4 to 6.
			var nowHintNumber = 3 * UseHintCount;
			UseHintCount++;
			currentPoint.SetActive(false);
			// The hint animation starts after 0.4 seconds; usage is logged, and
			// today_first_use_hint fires only when no hint use is recorded yet for the day.
			Observable.Timer(TimeSpan.FromSeconds(0.4f)).Subscribe(_ => {
				HintAnimation(nowHintNumber);
			});
			var worldNumber = SceneData.Instance.WorldNumber + 1;
			var areaNumber = SceneData.AreaNumber + 1;
			var stageNumber = SceneData.StageNumber + 1;

			GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.use_hint, worldNumber, areaNumber, stageNumber);
			var metricsInfo = MetricsPersistanceInfo.Instance;
			int dayCount = metricsInfo.GetDayCountFromFirstBoot(DateTime.UtcNow);
			if(metricsInfo.UseHintCountOfDay(dayCount) == 0) {
				GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.today_first_use_hint, worldNumber, areaNumber, stageNumber);
			}
			metricsInfo.AddUseHintRecord(DateTime.UtcNow, worldNumber, areaNumber, stageNumber);
			metricsInfo.Save();
		}

		/// <summary>
		/// 現在のヒントから順序だてて点をナンバリング表示する
		/// </summary>
		void ShowCurrentHintPoints()
		{
			// Runs after the count was incremented, so after two uses it numbers the first 6 hint
			// points, fewer if the hint list is shorter; hint points without a matching controller
			// are skipped.
			var nowHintNumber = 3 * UseHintCount;
			var hints = currentStageInfo.hint;
			for (int i = 0; i < nowHintNumber; i++) {
				if(hints.Count <= i) {
					break;
				}
				var hintPointInfo = hints[i];
				var controller = pointControllers.FirstOrDefault(c => c.pointInfo.position == hintPointInfo.position);
				if(controller == null) {
					continue;
				}
				controller.AddHintRouteNumber(i + 1);
				controller.ShowRouteNumber();
			}
		}

		/// <summary>
		/// Erases every traced line and the route first, then reveals hint indices from
		/// nowHintNumber up to nowHintNumber + 3, capped by the hint count, one every 0.6 seconds.
		/// </summary>
		void HintAnimation(int nowHintNumber)
		{
			EraseLineAll();
			var hints = currentStageInfo.hint;
			var openHintTotal = Math.Min(nowHintNumber + 3, hints.Count);
			var time = 0;
			IObservable<Unit> pointEffectObservable = null;
			for (int i = 0; i < openHintTotal; i++) {
				if(i < nowHintNumber) {
					continue;
				}
				var hintPointInfo = hints[i];
				var controller = pointControllers.FirstOrDefault(c => c.pointInfo.position == hintPointInfo.position);
				if(controller == null) {
					continue;
				}
				var index = i;
				// time counts only revealed points, so a skipped hint point leaves no gap in the
				// schedule.
				Observable.Timer(TimeSpan.FromSeconds(0.6f * time)).Subscribe(_ => {
					pointEffectObservable = PointEffect(controller.transform, 1.0f, 1.0f, true);
					controller.AddHintRouteNumber(index + 1);
					controller.ShowRouteNumber();
					// Only the last revealed index waits for its effect to finish before hiding
					// the shield.
					if(index == openHintTotal - 1) {
						pointEffectObservable.Subscribe(u => {
							SceneData.HideShield();
						});
					}
				});
				time++;
			}
		}

		/// <summary>
		/// Plays a larger, slower effect on every point and continues to StageFinishProcess only
		/// once all of them complete.
		/// </summary>
		void ClearAnimation()
		{
			SceneData.ShowShield();
			currentPoint.SetActive(false);
			SoundManager.Instance.StopBGM();
			var observables = new List<IObservable<Unit>>();
			foreach(var point in pointControllers) {
				observables.Add(PointEffect(point.transform, 2.0f, 1.8f, false));
			}
			Observable.WhenAll(observables).Subscribe(_ => {
				StageFinishProcess();
			});
		}

		void StageFinishProcess()
		{
			var itemInfo = ItemPersistanceInfo.Instance;
			// StageFinishCommand chooses which clear dialog follows; the two hint-reward types
			// grant one hint item here, before any dialog is shown.
			resultDialogType = StageFinishCommand.Execute(SceneData.Instance.WorldNumber, SceneData.AreaNumber, SceneData.StageNumber);

			if (resultDialogType == ClearDialogController.ClearDialogType.HintPointAdd ||
				resultDialogType == ClearDialogController.ClearDialogType.ReviewRequestWithHintPointAdd) {

				itemInfo.AddHintItem(1);
				itemInfo.Save(false);
			}
			IGameServiceHelper gameServices = GameServiceHelper.Create();
			var stageCPInfo = StageClearPersistanceInfo.Instance;
			int totalClearCount = stageCPInfo.ClearCountOfAll();
			int worldNumber = SceneData.Instance.WorldNumber;
			// The leaderboard receives the zero-based world number and the total clear count of
			// all stages.
			gameServices.SubmitLeaderBoard(worldNumber, totalClearCount);

			// The achievement call takes a one-based area number, while the area clear count is
			// looked up with the zero-based one.
			int areaNumber = SceneData.AreaNumber + 1;
			int areaClearCount = stageCPInfo.ClearCountOfLevel(worldNumber, SceneData.AreaNumber);
			gameServices.SubmitStageClearAchievement(worldNumber, areaNumber, areaClearCount, totalClearCount);
			PlayerPrefsSerializer.Save();

			ResultDialogProcess();
		}

		/// <summary>
		/// Without a clear dialog the result dialog's completion only clears the stage and shows
		/// particles; otherwise its completion opens the clear dialog, and the result dialog stays
		/// non-interactable until OnCloseAllDialog enables it.
		/// </summary>
		void ResultDialogProcess()
		{
			SceneData.ChangeGameState(SceneData.GameState.Result);

			if (resultDialogType == ClearDialogController.ClearDialogType.None) {
				SceneData.DialogManager.ShowResultDialog(DialogTypeByRemoveAds, OnResultDialogShowAnimationComplete, HideParticle);
			} else {
				var itemInfo = ItemPersistanceInfo.Instance;
				// Ads are offered only when the player owns neither the remove-ads item nor the
				// complete pack, the same test as DialogTypeByRemoveAds.
				var availableAds = !(itemInfo.HasRemoveAdsItem || itemInfo.HasCompletePackItem);
				resultDialogController = SceneData.DialogManager.ShowResultDialog
					(DialogTypeByRemoveAds, OnResultDialogCompleteWithClearDialog, HideParticle, availableAds);
				resultDialogController.Interactable(false);
			}
		}

		void OnResultDialogShowAnimationComplete()
		{
			HideDrawLine();
			ClearStage();
			ShowParticle();
		}

		void OnResultDialogCompleteWithClearDialog()
		{
			HideDrawLine();
			ClearStage();
			ShowClearDialog();
		}

		/// <summary>
		/// Wires the clear dialog's main and cancel buttons per dialog type and logs show and tap
		/// events for some types; most paths end in OnCloseAllDialog.
		/// </summary>
		void ShowClearDialog()
		{
			ClearDialogController clearDialog =
				SceneData.DialogManager.ShowClearDialog(resultDialogType, SceneData.Instance.WorldNumber, SceneData.AreaNumber);

			switch (resultDialogType) {
				case ClearDialogController.ClearDialogType.None:
					break;
				case ClearDialogController.ClearDialogType.ReviewRequestWithCompleteLevel:
					GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.all_clear, GAWrapper.DialogEventLabel.show);
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.ReviewRequestWithHintPointAdd:
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
					{
						Review();
					});

					clearDialog.OnCanelButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.ReviewRequestWithUnlockNextLevel:
					GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.next_level_open, GAWrapper.DialogEventLabel.show);
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
					{
						Review();
						GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.next_level_open, GAWrapper.DialogEventLabel.tap);
					});

					clearDialog.OnCanelButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.ReviewRequestWithIncentiveChanceAtLevel2:
					GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.level2_unlock_chance, GAWrapper.DialogEventLabel.show);
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
					{
						Review();
						GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.level2_unlock_chance, GAWrapper.DialogEventLabel.tap);
					});

					clearDialog.OnCanelButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.ReviewRequest:
					GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.request, GAWrapper.DialogEventLabel.show);
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
					{
						Review();
						clearDialog.Hide();
						GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.request, GAWrapper.DialogEventLabel.tap);
					});

					clearDialog.OnCanelButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.HintPointAdd:
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.CompleteLevel:
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.UnlockNextLevel:
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				case ClearDialogController.ClearDialogType.HintPointByMovieAdsLuckyChance:
					clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
					{
						ShowVideoHint();
					});

					clearDialog.OnCanelButtonClickAsObservable().Subscribe(_ =>
					{
						OnCloseAllDialog();
					});
					break;
				default:
					GAWrapper.LogException("GameRootController resultDialogType が不正");
					break;
			}
			// Added for every type, so a main-button click also hides the clear dialog after the
			// handler subscribed above.
			clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
			{
				clearDialog.Hide();
			});
		}

		/// <summary>
		/// Turns off interstitials and fades the volume out before the rewarded video; ad clicks
		/// are logged, and closing goes to OnVideoHintAdCloseHandler.
		/// </summary>
		void ShowVideoHint()
		{
			AdSwitcher.EnableInterstitial = false;
			SoundManager.Instance.FadeVolume(0.0f, 0.4f);
			AdSwitcher.VideoHint.SetAdClickedHandler(adConfig => {
				var sceneData = SceneData.Instance;
				GAWrapper.LogAdRevenue(GAWrapper.AdSpace.HintAddVideo, adConfig.AdName, sceneData.LogLevelNumber, sceneData.LogStageNumber);
			});
			AdSwitcher.VideoHint.SetAdClosedHandler(OnVideoHintAdCloseHandler);
			AdSwitcher.VideoHint.Show();
		}

		/// <summary>
		/// Restores volume only when sound is enabled. A failed video shows a not-found dialog, a
		/// skipped video closes without reward, and a completed video grants the hint through
		/// OnCloseClearDialog.
		/// </summary>
		private void OnVideoHintAdCloseHandler (AdConfig config, bool result, bool isSkip)
		{
			if (ApplicationPersistanceInfo.Instance.SoundEnable) {
				SoundManager.Instance.FadeVolume(Constants.SoundVolume, 1.0f);
			}
			if (!result) {
				SceneData.DialogManager.ShowMovieNotFoundDialog(OnCloseAllDialog);
				return;
			}
			if (isSkip) {
				OnCloseAllDialog();
			} else {
				OnCloseClearDialog();
			}
		}

		void Review()
		{
			ReviewUtility.ShowReviewPage(Constants.AppId);
			var appSetting = ApplicationPersistanceInfo.Instance;
			appSetting.StoreReviewDone = true;
			appSetting.Save(false);
			OnCloseAllDialog();
		}

		void OnCloseClearDialog()
		{
			try
			{
				// Does nothing once DisposeDialog has cleared the controller; the lucky-chance
				// type grants one hint item and shows the new count before closing.
				if (!resultDialogController)
				{
					return;
				}

				if (resultDialogType == ClearDialogController.ClearDialogType.HintPointByMovieAdsLuckyChance)
				{
					var item = ItemPersistanceInfo.Instance;
					item.AddHintItem(1);
					item.Save(false);
					SceneData.DialogManager.ShowHintGetDialog(item.HintItemCount, OnCloseAllDialog);
				}
				else
				{
					OnCloseAllDialog();
				}
			}
			catch (NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Shows the rectangle ad only for the Ad dialog type, re-enables the result dialog, clears
		/// the dialog fields and starts particles; a later call finds a null controller, and the
		/// catch ends it without effect.
		/// </summary>
		void OnCloseAllDialog()
		{
			try
			{
				if (resultDialogController.DialogType == ResultDialogController.Type.Ad)
				{
					var sceneData = SceneData.Instance;
					AdSwitcher.ShowRectangle(sceneData.LogLevelNumber, sceneData.LogStageNumber);
				}

				resultDialogController.Interactable(true);
				DisposeDialog();
				ShowParticle();
			}
			catch (NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Default effect size 1.5 and duration 1.2.
		/// </summary>
		public IObservable<Unit> PointEffect(Transform target, bool withHintSE = true)
		{
			return PointEffect(target, 1.5f, 1.2f, withHintSE);
		}

		public IObservable<Unit> PointEffect(Transform target, float size, float duration, bool withHintSE)
		{
			// The effect object comes from SceneData, is tinted with the point color and placed
			// under pointsRoot at the target's local position; the returned stream signals when
			// its animation completes.
			GameObject pointEffectObject = SceneData.PointEffect();
			var pointEffect = pointEffectObject.GetComponent<PointEffect>();
			pointEffect.Color = SceneData.ColorData.GetPointColor();
			pointEffectObject.transform.SetParent(pointsRootObject.transform, false);
			pointEffectObject.transform.localPosition = target.localPosition;
			pointEffect.Play(size, duration, withHintSE);
			return pointEffect.OnAnimationComplteAsObservable();
		}

		/// <summary>
		/// Undo removes at most the last traced line, then reorders the line objects.
		/// </summary>
		public void OnBackClick()
		{
			EraseLine();
			orderAdjuster.OrderAll();
			GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.undo_stage, SceneData.Instance.WorldNumber + 1,
			                        SceneData.AreaNumber + 1, SceneData.StageNumber + 1);
		}

		public void OnPasueClick()
		{
			SceneData.DialogManager.ShowPauseDialog(PastTimeSec());
		}

		/// <summary>
		/// 現在地の位置を最後の頂点の位置と合わせる
		/// </summary>
		void SyncCurrentPointPosition()
		{
			// The marker is shown only for a non-empty route and follows its last point.
			currentPoint.SetActive(playerRoute.Count > 0);
			if (playerRoute.Count > 0) {
				var point = playerRoute.Last();
				Vector3 position = point.transform.localPosition;
				(currentPoint.transform as RectTransform).Position(position.x, position.y);
			}
		}

		void OnPlayerRouteChange()
		{
			SyncCurrentPointPosition();
		}

		/// <summary>
		/// ルートに頂点を追加する
		/// 追加時にしなければならない処理があるので、専用のメソッドにしている
		/// </summary>
		/// <param name="point">Point.</param>
		void AddPlayerRoute(PointController point)
		{
			// All route changes go through here or RemoveLastPlayerRoute, so the current-point
			// marker stays in sync.
			playerRoute.Add(point);
			OnPlayerRouteChange();
		}

		/// <summary>
		/// ルートの最後の頂点を削除する
		/// 削除時にしなければならない処理があるので、専用のメソッドにしている
		/// </summary>
		void RemoveLastPlayerRoute()
		{
			// When only the start point would remain, the route is emptied and the drag state
			// dropped, since a single point has no traced line.
			playerRoute.RemoveAt(playerRoute.Count-1);
			if (playerRoute.Count == 1) {
				playerRoute.Clear();
				nowPointController = null;
			} else {
				nowPointController = playerRoute[playerRoute.Count-1];
			}
			OnPlayerRouteChange();
		}

		/// <summary>
		/// Dragging is allowed only when the pointer is over neither the visible header nor the
		/// button background.
		/// </summary>
		bool IsDrawableArea()
		{
			bool onHeader = HeaderRect.IsContainsMousePoint();
			bool onBG = ButtonsBGImageTransform.IsContainsMousePoint();
			return !onHeader && !onBG;
		}

		void EraseLine()
		{
			if (playerRoute == null || playerRoute.Count == 0) {
				return;
			}

			// Finds the line between the last two route points through the previous point's
			// controller; if none is found, nothing is erased.
			var now = playerRoute[playerRoute.Count - 1];
			var past = playerRoute[playerRoute.Count - 2];

			LineController line = past.GetLineController(now.pointInfo.position);
			if(line == null) {
				return;
			}
			line.EraseLine();
			RemoveLastPlayerRoute();
		}
		
		/// <summary>
		/// Erases every line in both directions and empties the route.
		/// </summary>
		void EraseLineAll()
		{
			lineControllers.ForEach(line => {
				line.EraseLineBoth();
			});
			playerRoute.Clear();
			nowPointController = null;
		}

		static void ShowParticle()
		{
			var factory = Particle2DFactory.Instance;
			var itemInfo = ItemPersistanceInfo.Instance;
			// Players without ads get particles from a lower origin, y 2 instead of 4.
			var lowerPosition = itemInfo.HasRemoveAdsItem || itemInfo.HasCompletePackItem;
			factory.Origin = new Vector2(0, lowerPosition ? 2 : 4);
			Particle2DFactory.Instance.Play();
		}

		static void HideParticle()
		{
			Particle2DFactory.Instance.Clear();
		}
	}
}
