/*
 * Serializable holder for endpoint and resource path settings. match_version defaults to "v0" when
 * an instance is created.
 */
using System;

namespace App.WebAPI
{
	[Serializable]
	public class GetApiEndpointData
	{
		public string api_endpoint;
		public string api_endpoint2;
		public string photon_endpoint;
		public string resource_path;
		public string resource_version_path;
		public string material_path;
		public bool is_review;
		public string match_version = "v0";
	}
}
