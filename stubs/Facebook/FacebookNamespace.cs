// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the project only imports the namespace.
namespace Facebook.Unity { }
