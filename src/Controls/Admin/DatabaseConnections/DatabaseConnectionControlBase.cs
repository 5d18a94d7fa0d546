namespace Talbenor.Web.UI.Controls.Admin.DatabaseConnections
{
    /// <summary>
    /// Base component class for configuring database connections.
    /// </summary>
    /// <remarks>
    /// The user can support configuring connection details to a variety of sources, including:
    /// <ul>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.AccessConnection AccessConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.SQLServerConnection SQLServerConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.OracleConnection OracleConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.PostGISConnection PostGISConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.SQLiteConnection SQLiteConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.WebServiceConnection WebServiceConnection}</li>
    /// </ul>
    /// </remarks>
    public class DatabaseConnectionControlBase : EditableControlBase
    {
        /// <inheritdoc/>
        public override string GetConfig()
        {
            // Each text is escaped and JSON-encoded, so the values can be inserted unquoted into
            // the client config object.
            return string.Format("{0}, testingLoadingText:{1},incorrectDetailsText:{2}, connectionTestFailedText:{3}, updateSearchesMessageText:{4}",
                        base.GetConfig(),
                        GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("","LayersAdmin_DatabaseConnections_TestingConnection_Text","Testing Connection"))),
                        GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_DatabaseConnections_IncorrectLogin_Text", "Connection could not be made, check server and login information."))),
                        GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("","LayersAdmin_DatabaseConnections_TestFailed_Text", "Connection test failed"))),
                        GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_DatabaseConnections_UpdateSearches_Text", "Search settings must be updated following this change."))));
        }
    }
}
