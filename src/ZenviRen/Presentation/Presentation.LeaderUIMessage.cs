/*
 * Captures the present colour state of a set of scene objects so that it can be written back
 * later. A Status is built from a list of Target entries, each pairing a GameObject with a
 * TargetType. Its constructor reads the current colour from that object's particle system, Image
 * or ColorSelector and stores it as a Property. Status.Apply then walks the stored properties in
 * list order, and each Property pushes its saved values back onto the same component. The result
 * is that Apply reproduces the colours as they were when the Status was constructed.
 */
using EvtaRel.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    [System.Serializable]
    internal class Target
    {
        /// <summary>
        /// The object whose component the Status constructor reads; it must carry the component
        /// that TargetType names.
        /// </summary>
        [SerializeField] public GameObject TargetObject;

        public Target(GameObject targetObject, TargetType targetType)
        {
            TargetObject = targetObject;
            TargetType = targetType;
        }
        /// <summary>
        /// Shown read-only in the inspector, so the kind of component cannot be changed after the
        /// Target is created.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.HorizontalGroup, Sirenix.OdinInspector.HideLabel, Sirenix.OdinInspector.ReadOnly]
        public TargetType TargetType;
    }

    [System.Serializable]
    internal class Status
    {
        /// <summary>
        /// A name for this colour set, shown beside the Apply button in the same horizontal group;
        /// Status itself never reads it.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.HorizontalGroup, Sirenix.OdinInspector.GUIColor(0, 1, 0.992f, 1)] public string ColorSetName;
        /// <summary>
        /// Filled only through the AddProperty overloads. The inspector hides the add button and
        /// turns off dragging, so entries stay at most one per target, in the order of the target
        /// list.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.LabelText("Property"), Sirenix.OdinInspector.ListDrawerSettings(HideAddButton = true, DraggableItems = false), Sirenix.OdinInspector.Indent(1)]
        private List<Property> propertyList;

        /// <summary>
        /// Snapshots each target in turn. For example, a list holding an Image, a two-colour
        /// particle system and a ColorSelector with states X and Y yields three properties: the
        /// image colour, the max/min colour pair, and the status name X.
        /// </summary>
        public Status(List<Target> targetList)
        {
            propertyList = new List<Property>();
            foreach (var t in targetList)
            {
                switch (t.TargetType)
                {
                    case TargetType.ParticleSystem:
                        // The object must have a ParticleSystem, or reading from the missing
                        // component fails; the Image and ColorSelector cases have the same
                        // requirement.
                        var particleSystem = t.TargetObject.GetComponent<ParticleSystem>();
                        var particleSystemMainModule = particleSystem.main;

                        // A two-colour start keeps both ends of the random range; any other mode
                        // stores only the maximum.
                        if (particleSystemMainModule.startColor.mode == ParticleSystemGradientMode.TwoColors)
                        {
                            // colorMax is passed first to match the (max, min) order of the
                            // Property constructor.
                            AddProperty(t.TargetObject, TargetType.ParticleSystem, particleSystemMainModule.startColor.colorMax,
                                particleSystemMainModule.startColor.colorMin);
                        }
                        else
                        {
                            AddProperty(t.TargetObject, TargetType.ParticleSystem, particleSystemMainModule.startColor.colorMax);
                        }

                        break;
                    case TargetType.Image:
                        var image = t.TargetObject.GetComponent<Image>();
                        AddProperty(t.TargetObject, TargetType.Image, image.color);
                        break;
                    case TargetType.ColorSelector:
                        var selector = t.TargetObject.GetComponent<ColorSelector>();
                        var stateNameList = selector.GetStatusList();
                        // A selector with no states adds no property at all, so Apply leaves that
                        // selector untouched.
                        if (stateNameList.Count != 0)
                        {
                            // Only the first entry of GetStatusList is stored, and the other
                            // states are ignored.
                            AddProperty(t.TargetObject, TargetType.ColorSelector, stateNameList[0]);
                        }

                        break;
                    default:
                        // Any TargetType outside the three handled kinds aborts the whole
                        // construction, whereas Property.Apply silently skips such kinds.
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Exposed as an inspector button, so the stored values can be reapplied by hand from the
        /// editor.
        /// </summary>
        [Sirenix.OdinInspector.Button, Sirenix.OdinInspector.GUIColor(0.56f, 0.88f, 1.0f, 1), Sirenix.OdinInspector.HorizontalGroup(50)]
        public void Apply()
        {
            // Properties are applied in capture order. Each one checks its own target for null, so
            // a destroyed object is skipped and does not stop the loop.
            foreach (var p in propertyList)
            {
                p.Apply();
            }
        }

        /// <summary>
        /// Each overload calls the matching Property constructor, and that constructor sets the
        /// flags that decide how Apply writes the value back.
        /// </summary>
        public void AddProperty(GameObject obj, TargetType type, Color colorMax, Color colorMin)
        {
            var property = new Property(obj, type, colorMax, colorMin);
            propertyList.Add(property);
        }

        public void AddProperty(GameObject obj, TargetType type, Color color)
        {
            var property = new Property(obj, type, color);
            propertyList.Add(property);
        }

        public void AddProperty(GameObject obj, TargetType type, string statusName)
        {
            var property = new Property(obj, type, statusName);
            propertyList.Add(property);
        }
    }

    [System.Serializable]
    internal partial class Property
    {
        /// <summary>
        /// Selects the branch that Apply takes; it is copied from the Target when the property is
        /// created.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.HorizontalGroup(0.3f), Sirenix.OdinInspector.HideLabel] TargetType propertyType;
        [SerializeField, Sirenix.OdinInspector.VerticalGroup("Color"), Sirenix.OdinInspector.ShowIf("isSubSelector", true)]
        private string statusName;

        /// <summary>
        /// Set only by the two-colour constructor, so Apply rebuilds a two-colour gradient from
        /// color and colorMin instead of a single colour.
        /// </summary>
        [UnityEngine.HideInInspector, SerializeField] bool useMinColor;
        /// <summary>
        /// Set only by the status-name constructor; ShowIf uses it to show statusName in the
        /// inspector for selector properties only.
        /// </summary>
        [UnityEngine.HideInInspector, SerializeField] bool isSubSelector;
        [SerializeField] GameObject target;
        /// <summary>
        /// Holds the single colour, or the maximum end of the range when useMinColor is set.
        /// </summary>
        [SerializeField] Color color;
        [SerializeField] Color colorMin;

        public Property(GameObject obj, TargetType type, Color colorMax, Color colorMin)
        {
            target = obj;
            propertyType = type;
            color = colorMax;
            this.colorMin = colorMin;
            useMinColor = true;
        }

        public Property(GameObject obj, TargetType type, Color color)
        {
            target = obj;
            propertyType = type;
            this.color = color;
        }

        public Property(GameObject obj, TargetType type, string statusName)
        {
            target = obj;
            propertyType = type;
            this.statusName = statusName;
            isSubSelector = true;
        }

        public void Apply()
        {
            // A missing or destroyed target makes the whole call a no-op.
            if (target == null)
            {
                return;
            }

            switch (propertyType)
            {
                case TargetType.ColorSelector:
                    var selector = target.GetComponent<ColorSelector>();
                    selector.Apply(statusName);
                    break;
                case TargetType.ParticleSystem:
                    var particleSystem = target.GetComponent<ParticleSystem>();
                    var particleSystemMainModule = particleSystem.main;

                    // Assigning through the main module writes to the particle system itself, even
                    // though the module is held in a local.
                    particleSystemMainModule.startColor = !useMinColor
                        ? new ParticleSystem.MinMaxGradient(color)
                        : new ParticleSystem.MinMaxGradient(color, colorMin);

                    // Simulate with zero time resets the system to its start and Play runs it
                    // again, so the effect starts over with the new start colour.
                    particleSystem.Simulate(0f);
                    particleSystem.Play();
                    break;
                case TargetType.Image:
                    var image = target.GetComponent<Image>();
                    image.color = color;
                    break;
                default:
                    return;
            }
        }
    }
}
