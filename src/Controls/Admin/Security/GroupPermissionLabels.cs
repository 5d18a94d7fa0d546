namespace Talbenor.Web.UI.Controls.Admin.Security
{
    using Newtonsoft.Json;

    /// <summary>
    /// Group Permission Labels
    /// </summary>
    public class GroupPermissionLabels : PermissionLabels
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupPermissionLabels"/> class.
        /// </summary>
        public GroupPermissionLabels(string resourcePrefix)
            : base(resourcePrefix)
        {
            this.SelectGroupText = GetText("Select_Text");
        }

        [JsonProperty("selectGroupText")]
        public string SelectGroupText { get; set; }
    }
}
