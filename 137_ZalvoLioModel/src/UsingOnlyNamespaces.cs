// Namespaces of the model library that model files name in a using directive but take no type from
// (the files that hold their types were not shipped and nothing here calls them). They are declared
// here so those using lines compile; a type a caller needs later goes into a file of its own.
//   ZalvoLio.Model.Business.Search.WFSearch(.Conditions)   137 ActivityInfo
//   ZalvoLio.Model.Permission                               137 ActivityInfo
//   ZalvoLio.Model.Interface                                137 BbsSearchFilter
namespace ZalvoLio.Model.Business.Search.WFSearch.Conditions { }
namespace ZalvoLio.Model.Permission { }
namespace ZalvoLio.Model.Interface { }
