/*
 * Stores a character's look under fixed protobuf tags: a gender, twelve resource path strings for
 * body, face, hair, stubble and beard meshes and textures, four colors and nine float shape
 * values. The Color fields are written through the Color mapping that ProtobufDataSerializer
 * registers on its type model. The constructor gives every new instance a starting look before any
 * saved data is applied.
 */
using UnityEngine;
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class CustomizationSaveData
    {
		[ProtoMember(1)]
		public PlayerGender gender;

		[ProtoMember(2)]
		public string bodyTextureResource;

		[ProtoMember(3)]
		public string faceTextureResource;

		[ProtoMember(4)]
		public string faceMarkingsResource;

		[ProtoMember(5)]
		public string eyebrowTextureResource;

		[ProtoMember(6)]
		public string hairMeshResource;

		[ProtoMember(7)]
		public string hairTextureResource;

		[ProtoMember(8)]
		public string hairStubbleMeshResource;

		[ProtoMember(9)]
		public string hairStubbleTextureResource;

		[ProtoMember(10)]
		public string beardMeshResource;

		[ProtoMember(11)]
		public string beardTextureResource;

		[ProtoMember(12)]
		public string beardStubbleMeshResource;

		[ProtoMember(13)]
		public string beardStubbleTextureResource;

		[ProtoMember(14)]
		public Color eyebrowsColor;

		[ProtoMember(15)]
		public Color bodyTone;

		[ProtoMember(16)]
		public Color hairColor;

		[ProtoMember(17)]
		public Color beardColor;

		[ProtoMember(18)]
		public float breastSize;

		[ProtoMember(19)]
		public float upperBodyWeight;

		[ProtoMember(20)]
		public float lowerBodyWeight;

		[ProtoMember(21)]
		public float waistSize;

		[ProtoMember(22)]
		public float noseSize;

		[ProtoMember(23)]
		public float noseInclination;

		[ProtoMember(24)]
		public float jawSize;

		[ProtoMember(25)]
		public float mouthSize;

		[ProtoMember(26)]
		public float height;

		/// <summary>
		/// Defaults are male, every resource path null, black eyebrows, hair and beard, white body
		/// tone, and 0.5 for all nine shape values. protobuf-net runs this constructor when
		/// deserializing unless told otherwise, so fields missing from the stream keep these
		/// values.
		/// </summary>
		public CustomizationSaveData()
		{
			gender = PlayerGender.Male;
			bodyTextureResource = null;
			faceTextureResource = null;
			faceMarkingsResource = null;
			eyebrowTextureResource = null;
			hairMeshResource = null;
			hairTextureResource = null;
			hairStubbleMeshResource = null;
			hairStubbleTextureResource = null;
			beardMeshResource = null;
			beardTextureResource = null;
			beardStubbleMeshResource = null;
			beardStubbleTextureResource = null;
			eyebrowsColor = Color.black;
			bodyTone = Color.white;
			hairColor = Color.black;
			beardColor = Color.black;
			breastSize = 0.5f;
			upperBodyWeight = 0.5f;
			lowerBodyWeight = 0.5f;
			waistSize = 0.5f;
			noseSize = 0.5f;
			noseInclination = 0.5f;
			jawSize = 0.5f;
			mouthSize = 0.5f;
			height = 0.5f;
		}
	}
}
