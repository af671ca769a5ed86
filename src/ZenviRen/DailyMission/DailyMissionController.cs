/*
 * Routes daily mission input and messages to the injected DailyMissionMainModule. Showing the menu
 * sends a placement request, checks availability, and then has the model reload progress and open
 * the popup. Close, reward and objective messages are passed on by mission name.
 */
using static ZenviRen.UnlockMessage;
using Melvezo;

namespace ZenviRen.DailyMission
{
    using Message = Melvezo.ToyModule.CreateTapjoyPlacement;

    class DailyMissionController : Module
    {
        [Injection] DailyMissionMainModule model;

        [Handler("DailyMission/Show")]
        void OnTouchDailyMissionButton(MVUIInputModule.MVUIClick msg)
        {
            // Repeated taps while the popup is open neither send another placement request nor
            // rebuild the list.
            if (DailyMissionPopup.IsShowing)
                return;

            // The request is sent before the availability check, so it still goes out when the
            // popup is not shown.
            var requestPlacementCall = new Message();
            requestPlacementCall.placementID = "EnterDailyQuest";
            requestPlacementCall.Dispatch();

            // If Available Daily Mission, show popup
            var availableQuery = new IsAvailableProgressQuery(nameof(DailyMission), true);
            // The popup is blocked only when the query returns true and reports unavailable; if
            // Query returns false, the popup still opens.
            if (availableQuery.Query(null))
                if (false == availableQuery.IsAvailable)
                    return;

            // false marks a first open, so the popup calls Open after filling its list.
            model.ShowMenu(false);
            Sound.SoundModule.PlayUISound(Sound.UISound.Click, this);
        }

        [Handler("DailyMission/Close")]
        void OnTouchDailyMissionCloseButton(MVUIInputModule.MVUIClick msg)
        {
            model.CloseMenu();
            Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, this);
        }

        [Handler]
        void Handler_OpenMissionRewards(OpenMissionRewards msg)
        {
            model.ShowRewards(msg.Name);
        }

        [Handler]
        void Handler_MoveToMissionObjective(MoveToMissionObjective msg)
        {
            model.MoveToObjective(msg.Name);
        }
    }
}
