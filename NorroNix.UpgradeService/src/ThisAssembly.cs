using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides strong binding for AssemblyInfo attributes.
/// </summary>
[ExcludeFromCodeCoverage]
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
internal static class ThisAssembly
{
	/// <summary>
	/// The version specified in the AssemblyConfiguration attribute.
	/// </summary>
	internal const string AssemblyConfiguration = "Release";

	/// <summary>
	/// The version specified in the AssemblyFileVersion attribute.
	/// </summary>
	internal const string AssemblyFileVersion = "19.2.69.58994";

	/// <summary>
	/// The version specified in the AssemblyInformationalVersion attribute.
	/// </summary>
	internal const string AssemblyInformationalVersion = "19.2.69+e6725f42c4";

	/// <summary>
	/// The version specified in the AssemblyName attribute.
	/// </summary>
	internal const string AssemblyName = "System.IO.Abstractions";

	/// <summary>
	/// The version specified in the AssemblyTitle attribute.
	/// </summary>
	internal const string AssemblyTitle = "System.IO.Abstractions";

	/// <summary>
	/// The version specified in the AssemblyVersion attribute.
	/// </summary>
	internal const string AssemblyVersion = "19.0.0.0";

	/// <summary>
	/// The version specified in the GitCommitId attribute.
	/// </summary>
	internal const string GitCommitId = "e6725f42c45369196b8079944426af423bccd3c2";

	/// <summary>
	/// The version specified in the IsPrerelease attribute.
	/// </summary>
	internal const bool IsPrerelease = false;

	/// <summary>
	/// The version specified in the IsPublicRelease attribute.
	/// </summary>
	internal const bool IsPublicRelease = true;

	/// <summary>
	/// The version specified in the PublicKey attribute.
	/// </summary>
	internal const string PublicKey = "00240000048000009400000006020000002400005253413100040000010001001160c7a0f907c400c5392975b66d2f3752fb82625d5674d386b83896d4d4ae8d0ef8319ef391fbb3466de0058ad2f361b8f5cb8a32ecb4e908bece5c519387552cedd2ca0250e36b59c6d6dc3dc260ca73a7e27c3add4ae22d5abaa562225d7ba34d427e8f3f52928a46a674deb0208eca7d379aa22712355b91a55a5ce521d2";

	/// <summary>
	/// The version specified in the PublicKeyToken attribute.
	/// </summary>
	internal const string PublicKeyToken = "96bf224d23c43e59";

	/// <summary>
	/// The version specified in the RootNamespace attribute.
	/// </summary>
	internal const string RootNamespace = "System.IO.Abstractions";

	/// <summary>
	/// The version specified in the GitCommitDate attribute.
	/// </summary>
	internal static readonly System.DateTime GitCommitDate = new System.DateTime(638289151050000000L, System.DateTimeKind.Utc);
}
