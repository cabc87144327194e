using System;

namespace EmbeddedResources { class AssemblyInfoAttribute : Attribute { public AssemblyInfoAttribute(String str) {} } }
