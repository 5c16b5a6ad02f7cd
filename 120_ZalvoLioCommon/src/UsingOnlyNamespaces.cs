// Namespaces of the common library that callers name in a using directive but take no type from
// (the files that hold their types were not shipped and nothing calls them). They are declared
// here so those using lines compile; a type a caller needs later goes into a file of its own in
// the sub-folder named after its namespace.
//   ZalvoLio.Common.DataReader.Sql     137 ContractProgressRecordInfo
//   ZalvoLio.Common.DataFilter         137 ScheduleFilter, TypeTemplateFilter, WorkFlowInstanceStepInfo
//   ZalvoLio.Common.Database           137 GraspEnum, IComment
//   ZalvoLio.Common.CRMStatus          137 CustomerSaleStatisticsInfo, ExchageNotAudit
//   ZalvoLio.Common.ParseShowField     137 AdvancedQueryConditionInfo
//   ZalvoLio.Common.GPSConvertor       137 ObjectAddressInfo
//   ZalvoLio.Common.StaticEnum         137 ObjectReadInfo
//   ZalvoLio.Common.ValidatorUtils     137 OperateChartFilter
//   ZalvoLio.Common.DataAccess(.Filter) 137 OperateChartFilter, 142 CheckAndSignManagerDAL
//   ZalvoLio.Common.Text.Json          137 BbsTopicViewDetailInfo, ConfigBaseInfo, InspectResultInfo
//   ZalvoLio.Common.Utility            003, 137 BbsVotoInfo, 150
//   ZalvoLio.Common.Log                003, 090, 096, 120 Web/CrmBaseController, 142
//   ZalvoLio.DBUtility                 137 ActivityInfo, ProgressRecordInfo, WorkFlowInfo
//   ZalvoLio.Utility                   062, 116, 150
namespace ZalvoLio.Common.DataReader.Sql { }
namespace ZalvoLio.Common.DataFilter { }
namespace ZalvoLio.Common.Database { }
namespace ZalvoLio.Common.CRMStatus { }
namespace ZalvoLio.Common.ParseShowField { }
namespace ZalvoLio.Common.GPSConvertor { }
namespace ZalvoLio.Common.StaticEnum { }
namespace ZalvoLio.Common.ValidatorUtils { }
namespace ZalvoLio.Common.DataAccess.Filter { }
namespace ZalvoLio.Common.Text.Json { }
namespace ZalvoLio.Common.Utility { }
namespace ZalvoLio.Common.Log { }
namespace ZalvoLio.DBUtility { }
namespace ZalvoLio.Utility { }
