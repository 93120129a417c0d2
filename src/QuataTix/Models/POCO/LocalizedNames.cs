using QuataTix.Infrastructure;

namespace QuataTix.Models.POCO
{
    // The names shown to the user, read from the stored ...Eng/...Rus/...Zho columns in the
    // current culture; computed, so not mapped.

    public partial class Description : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class Unit : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class UpdateCondition : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class Detail : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class SignalGroup : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class ParameterGroup : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class StatusGroup : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class InstructionType : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class SamplingRate : IHaveLocalizedName
    {
        /// <summary>
        /// Name in the current culture.
        /// </summary>
        public string Name => this.GetLocalizedProperty();
    }

    public partial class OscilloscopeSignal
    {
        /// <summary>
        /// Short name in the current culture.
        /// </summary>
        public string ShortName => this.GetLocalizedProperty();
    }

    public partial class LogicOscilloscopeSignal
    {
        /// <summary>
        /// Short name in the current culture.
        /// </summary>
        public string ShortName => this.GetLocalizedProperty();

        /// <summary>
        /// Full name in the current culture: the description.
        /// </summary>
        public string FullName => Description?.Name;
    }
}
