// Replacement of Accord.NET: namespaces that the plug-in's files import but use nothing from. Each holds one
// small type of an Accord name so that the `using` lines resolve. (Accord, Accord.Math, Accord.Statistics,
// Accord.Statistics.Distributions, Accord.Statistics.Models and Accord.Vision already exist as the parents of
// namespaces with used types.)
namespace Accord.Math.Distances { public class Euclidean { } }
namespace Accord.Imaging.Converters { public class ImageToMatrix { } }
namespace Accord.Imaging.Saliency { public class SaliencyMap { } }
namespace Accord.Statistics.Filters { public class Normalization { } }
namespace Accord.Statistics.Distributions.Univariate { public class NormalDistribution { } }
namespace Accord.Statistics.Models.Fields { public class ConditionalRandomField<T> { } }
namespace Accord.Statistics.Models.Fields.Functions { public class MarkovDiscreteFunction { } }
namespace Accord.Statistics.Models.Regression.Linear { public class SimpleLinearRegression { } }
namespace Accord.MachineLearning.VectorMachines.Learning { public class SequentialMinimalOptimization { } }
