/*
 * Pairs a text actor with the ActorId it fills during one Format call. Instances are reused from
 * TextFormattingManager's pool, with CurrentlyUsed marking those taken. GetGender forwards to
 * Data, so Data must be set.
 */
using Kingdom.Run.TownEvent;

namespace Kingdom.Application.Localisation.TextFormatting
{
    public class TextFormatterTextActorAndData
    {
        #region VARIABLES

        #region Properties

        public virtual ActorId ActorId { get; set; }
        public virtual bool CurrentlyUsed { get; set; } = default;
        public virtual ITextActor Data { get; set; } = default;

        #endregion Properties

        #endregion VARIABLES

        #region METHODS

        public TextFormatterTextActorAndData(ActorId id, ITextActor data)
        {
            ActorId = id;
            Data = data;
        }

        public virtual TextGender GetGender()
        {
            return Data.GetGender();
        }

        public virtual bool IsActor(ActorId id)
        {
            return id == ActorId;
        }

        #endregion METHODS
    }
}
