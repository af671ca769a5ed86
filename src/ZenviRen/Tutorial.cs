/*
 * Holds one tutorial built from its element list and steps through it scene by scene. The
 * constructor sorts elements into starting scenes, prerequisites, funnel messages, flags and a
 * per-scene queue of activities. Start checks that the active scene is a starting scene and that
 * the prerequisites hold. GoOn rechecks the prerequisites on entering a scene, and Parse then runs
 * one queued activity per call for the active scene. Cleared is set by an End activity or by
 * SetCleared; once it is set the prerequisites fail, so Start and GoOn return false.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenviRen {
    public class Tutorial {

        public string Key { get; private set; }

        public bool Cleared { get; private set; }
        /// <summary>
        /// True when the active scene has no queue or its queue is drained; for example, a scene
        /// with three activities gives true after three Parse calls.
        /// </summary>
        public bool ClearedThisScene {
            get {
                var scene = string.Empty;
                var sceneData = SceneManager.GetActiveScene();
                scene = sceneData.name;
                return Elements.ContainsKey(scene) ? Elements[scene].Count == 0 : true;
            }
        }
        
        public List<StartingScene> StartingScenes { get; private set; }
        public List<Prerequisite> Prerequisites { get; private set; }
        /// <summary>
        /// Keyed by each activity's Scene; each queue keeps the activities in element-list order
        /// and is consumed by Parse.
        /// </summary>
        public Dictionary<string, Queue<TutorialActivityBase>> Elements { get; private set; }
        public List<string> FunnelMessages { get; private set; }

        public bool OpenRatingPopup { get; private set; }
        public bool IsRepeatable { get; private set; }

        public Tutorial(string key, List<TutorialElementBase> elementList) {
            this.Key = key;

            this.StartingScenes = new List<StartingScene>();
            this.Prerequisites = new List<Prerequisite>();
            this.Elements = new Dictionary<string, Queue<TutorialActivityBase>>();
            this.FunnelMessages = new List<string>();
            
            // Elements that match no branch below, null ones included, are dropped; repeated
            // StartingScene or Funnel elements are appended, and repeated flags just stay true.
            foreach (var element in elementList) {
                if (element is Description) {
                    continue;
                }
                else if (element is StartingScene) {
                    this.StartingScenes.Add(element as StartingScene);
                }
                else if (element is Prerequisite) {
                    this.Prerequisites.Add(element as Prerequisite);
                }
                else if (element is Funnel) {
                    this.FunnelMessages.Add((element as Funnel).FunnelMsg);
                }
                else if (element is ZenviRen.OpenRatingPopup) {
                    this.OpenRatingPopup = true;
                }
                else if (element is Repeat) {
                    this.IsRepeatable = true;
                }
                else if (element is TutorialActivityBase) {
                    // A null Scene makes TryGetValue throw ArgumentNullException.
                    var scene = (element as TutorialActivityBase).Scene;
                    Queue<TutorialActivityBase> sceneactivity;
                    this.Elements.TryGetValue(scene, out sceneactivity);
                    if (sceneactivity == null) {
                        sceneactivity = new Queue<TutorialActivityBase>();
                        this.Elements.Add(scene, sceneactivity);
                    }
                    sceneactivity.Enqueue(element as TutorialActivityBase);
                }
            }
        }

        private bool IsAtStartingScene() {
            var sceneName = string.Empty;
            var sceneData = SceneManager.GetActiveScene();
            // MainScene is treated as LobbyMenuScene, so a starting scene named LobbyMenuScene
            // also matches in MainScene, and one named MainScene never matches.
            if (sceneData.name == "MainScene")
            {
                sceneName = "LobbyMenuScene";   // Bug Fix : Main -> Lobby로 바뀜
            }
            else {
                sceneName = sceneData.name;
            }

            // A scene name holding "!" never matches by itself: the first branch cannot return,
            // since isNegated is already true.
            foreach (var scene in this.StartingScenes) {
                bool isNegated = false;
                if(scene.Scene.Contains("!")) {
                    isNegated = true;
                    if(scene.Scene.Trim('!') == sceneName && !isNegated) {
                        return true;
                    }
                    else if(scene.Scene.Trim('!') != sceneName) {
                        continue;
                    }
                }
                if(sceneName == scene.Scene) {
                    return true;
                }
            }
            // Reached when no entry matches, including when StartingScenes is empty, so such a
            // tutorial never starts.
            return false;
        }

        private bool IsSatisfied() {
            var satisfied = true;
            if (this.Cleared) {
                return false;
            }

            // Checks run in list order, and the first failing one returns false; a target with no
            // case is ignored, and an empty list yields true.
            foreach (var prerequisite in this.Prerequisites) {
                switch (prerequisite.TargetValue) {
                    case Prerequisite.Target.Player:
                        satisfied &= TutorialHelper.PlayerHas(prerequisite.HasValue, prerequisite.HasTargetValue, prerequisite.What);
                        if (!satisfied) return false;
                        continue;
                    case Prerequisite.Target.Deck:
                        satisfied &= TutorialHelper.DeckHas(prerequisite.HasValue, prerequisite.What);
                        if (!satisfied) return false;
                        continue;
                    case Prerequisite.Target.Campaign:
                        satisfied &= TutorialHelper.CampaignCleared(prerequisite.ClearedValue,
                            int.Parse(prerequisite.What));
                        if (!satisfied) return false;
                        continue;
                    case Prerequisite.Target.Tutorial:
                        satisfied &= TutorialHelper.TutorialCleared(prerequisite.ClearedValue, prerequisite.What);
                        if (!satisfied) return false;
                        continue;
                    case Prerequisite.Target.PlayerPrefs:
                        satisfied &= TutorialHelper.CheckPlayerPrefs(prerequisite.Key, prerequisite.What);
                        if (!satisfied) return false;
                        continue;
                }
            }

            return true;
        }

        /// <summary>
        /// The scene is checked before the prerequisites; the result is true only when both pass,
        /// and nothing is dequeued or parsed here.
        /// </summary>
        public bool Start() {
            if (!this.IsAtStartingScene()) return false;
            if (!this.IsSatisfied()) return false;

            return true;
        }

        /// <summary>
        /// 씬 진입했을 때 호출되는 함수.
        /// 씬에 튜토리얼 정보 있는지 확인하여
        /// 튜토리얼 정보가 없을 경우 false를 반환한다.
        /// </summary>
        /// <returns>
        /// 현재 씬에 튜토리얼 정보가 있을 경우 true,
        /// 없을 경우 false를 반환한다.
        /// </returns>
        public bool GoOn() {
            if (!IsSatisfied()) {
                return false;
            }
            // Unlike Start, the starting scene is not checked and MainScene is not mapped to
            // LobbyMenuScene; a scene whose queue is already empty still gives true.
            var sceneData = SceneManager.GetActiveScene();
            var sceneName = string.Empty;
            sceneName = sceneData.name;

            return this.Elements.ContainsKey(sceneName);
        }

        public bool Parse() {
            var currentScene = string.Empty;
            var sceneData = SceneManager.GetActiveScene();
            currentScene = sceneData.name;
            Queue<TutorialActivityBase> sceneQueue;
            this.Elements.TryGetValue(currentScene, out sceneQueue);
            if (sceneQueue == null) {
                return false;
            }
            else if (sceneQueue.Count < 1){
                return false;
            }

            // Exactly one activity is consumed per call, and it is removed before its Parse runs,
            // so an activity that throws is not retried.
            var element = sceneQueue.Dequeue();
            element.Parse();
            // After End, IsSatisfied fails, so later Start and GoOn calls return false, but any
            // activities left in this queue can still be parsed.
            if (element is End) {
                this.Cleared = true;
            }
            // A wait activity returns false just as an empty queue does, even though it was
            // dequeued and parsed.
            if (element is WaitForActive || element is WaitForInactive) {
                return false;
            }

            return true;
        }

        public void SetCleared() {
            this.Cleared = true;
        }

        /// <summary>
        /// Only resets the flag; activities already dequeued are not restored, so Parse resumes
        /// where it stopped.
        /// </summary>
        public void SetNotCleared() {
            this.Cleared = false;
        }
    }
}
