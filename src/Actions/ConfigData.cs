using ExtensionMethods;
using Conversion;
using Storage;

namespace Actions
{
    // One interaction of an object: an item of its "interactions" list in the house data. The
    // interaction method is Interactions.Name(partner, owner) (Name_test for a surface rule,
    // Name(owner, contact, impulse) for a collision; Name_stop(moved view), if there is one, runs
    // when the moved view leaves its partner or is dropped). Keys of the item:
    // name; type / object: the partner's type / name it needs (none: any partner);
    // receives: the owner is the object the partner is dropped on or moved over (otherwise the
    // owner is the one moved); moving: fires while the moved object is still moving;
    // surface: a placement rule of a surface; continuous: checked every frame (GameClock);
    // collision: fired by physics contacts; repeat: called again every frame while the two stay
    // together; position_state / position_state2: images of the receiver used for the overlap test.
    internal class ConfigData
    {
        private const string NameKey = "name";
        private const string TypeKey = "type";
        private const string ObjectKey = "object";
        private const string ReceivesKey = "receives";
        private const string MovingKey = "moving";
        private const string SurfaceKey = "surface";
        private const string ContinuousKey = "continuous";
        private const string CollisionKey = "collision";
        private const string RepeatKey = "repeat";
        private const string PositionStateKey = "position_state";
        private const string SecondPositionStateKey = "position_state2";

        private readonly string name;
        private readonly string partnerType;
        private readonly string partnerName;
        private readonly bool receives;
        private readonly bool whileMoving;
        private readonly bool surfaceRule;
        private readonly bool continuous;
        private readonly bool collision;
        private readonly bool repeats;
        private readonly string positionState;
        private readonly string secondPositionState;

        public ConfigData(PropertyBag values)
        {
            name = ReadString(values, NameKey);
            partnerType = ReadString(values, TypeKey);
            partnerName = ReadString(values, ObjectKey);
            receives = ReadBool(values, ReceivesKey);
            whileMoving = ReadBool(values, MovingKey);
            surfaceRule = ReadBool(values, SurfaceKey);
            continuous = ReadBool(values, ContinuousKey);
            collision = ReadBool(values, CollisionKey);
            repeats = ReadBool(values, RepeatKey);
            positionState = ReadString(values, PositionStateKey);
            secondPositionState = ReadString(values, SecondPositionStateKey);
        }

        // A built-in interaction known by its name only ("FitToSeat", "Pick").
        public static ConfigData CreateFromString(string name)
        {
            PropertyBag values = new PropertyBag();
            values.SetObjectForKey(name, NameKey);
            return new ConfigData(values);
        }

        public string GetName()
        {
            return name;
        }

        // The type the partner must have, or null.
        public string GetLabel()
        {
            return partnerType;
        }

        // The name the partner must have, or null.
        public string GetTag()
        {
            return partnerName;
        }

        // The owner receives the moved partner (the two swap places in the call).
        public bool GetIsVisible()
        {
            return receives;
        }

        // Fires while the moved object is moving (hover) rather than when it is dropped.
        public bool GetIsLocked()
        {
            return whileMoving;
        }

        // A placement rule of a surface (Name_test), not an interaction.
        public bool GetIsEnabled()
        {
            return surfaceRule;
        }

        // Checked every frame against the objects the owner overlaps.
        public bool GetIsHidden()
        {
            return continuous;
        }

        // Fired by a physics contact.
        public bool GetIsDirty()
        {
            return collision;
        }

        // Called again every frame while the two stay together.
        public bool GetIsSelected()
        {
            return repeats;
        }

        // Position state the receiver takes for the overlap test, or null.
        public string GetDescription()
        {
            return positionState;
        }

        // Second position state the receiver must overlap in too, or null.
        public string GetCaption()
        {
            return secondPositionState;
        }

        private static string ReadString(PropertyBag values, string key)
        {
            if (values == null)
            {
                return null;
            }
            ObjectItem value = values.ObjectForKey(key);
            return value == null ? null : value.ToString();
        }

        private static bool ReadBool(PropertyBag values, string key)
        {
            return values != null && MyExtensions.BoolValue(values.ObjectForKey(key));
        }
    }
}
