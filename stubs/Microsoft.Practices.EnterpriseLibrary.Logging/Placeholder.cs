namespace Microsoft.Practices.EnterpriseLibrary.Logging { }
