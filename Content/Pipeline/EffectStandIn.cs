// Effect stand-ins. Effects can't be compiled here (MonoGame's effect compiler needs Wine and a
// Windows shader compiler), so each effect is a plain list of the techniques, passes and
// parameters that the program sets or reads, written as an MGFX effect (MonoGame's own format,
// as its EffectReader reads it) whose passes carry no shader of their own: drawing goes on with
// the shaders already set, such as the sprite batch's.
// Counts, annotation counts and shader indices are Int32 as MonoGame 3.8.3's Effect reads them,
// and the effect ends with the MGFX signature once more.
//
// The list, one entry a line ('#' starts a comment):
//   technique <name> <pass> [<pass> ...]
//   parameter <name> <type> [<elements>]     type: bool, int, float, float2..float4, float3x3, float4x4, texture
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace Game.Pipeline
{
    public class EffectList
    {
        public List<string[]> Lines = new List<string[]>();
    }

    [ContentImporter(".fxlist", DisplayName = "Effect list importer", DefaultProcessor = nameof(EffectStandInProcessor))]
    public class EffectListImporter : ContentImporter<EffectList>
    {
        public override EffectList Import(string filename, ContentImporterContext context)
        {
            var list = new EffectList();
            foreach (var line in File.ReadAllLines(filename))
            {
                var text = line.Split('#')[0].Trim();
                if (text.Length > 0)
                    list.Lines.Add(text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return list;
        }
    }

    [ContentProcessor(DisplayName = "Effect stand-in processor")]
    public class EffectStandInProcessor : ContentProcessor<EffectList, CompiledEffectContent>
    {
        public override CompiledEffectContent Process(EffectList input, ContentProcessorContext context)
        {
            var techniques = input.Lines.FindAll(l => l[0] == "technique");
            var parameters = input.Lines.FindAll(l => l[0] == "parameter");
            if (techniques.Count == 0)
                throw new InvalidContentException("An effect needs at least one technique.");

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            // Header: signature, version 10, profile 0 (OpenGL), effect key.
            writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            writer.Write((byte)10);
            writer.Write((byte)0);
            writer.Write(string.Join("\n", input.Lines.ConvertAll(l => string.Join(" ", l))).GetHashCode());
            writer.Write(0); // constant buffers
            writer.Write(0); // shaders
            writer.Write(parameters.Count);
            foreach (var parameter in parameters)
            {
                var elements = parameter.Length > 3 ? int.Parse(parameter[3]) : 0;
                WriteParameter(writer, parameter[1], parameter[2], elements);
            }
            writer.Write(techniques.Count);
            foreach (var technique in techniques)
            {
                writer.Write(technique[1]);
                writer.Write(0); // annotations
                writer.Write(technique.Length - 2);
                for (var p = 2; p < technique.Length; p++)
                {
                    writer.Write(technique[p]);
                    writer.Write(0); // annotations
                    writer.Write(-1); // no vertex shader
                    writer.Write(-1); // no pixel shader
                    writer.Write(false); // blend state
                    writer.Write(false); // depth-stencil state
                    writer.Write(false); // rasterizer state
                }
            }
            writer.Write(Encoding.ASCII.GetBytes("MGFX")); // the reader checks the signature again at the end
            writer.Flush();
            return new CompiledEffectContent(stream.ToArray());
        }

        static void WriteParameter(BinaryWriter writer, string name, string type, int elements)
        {
            EffectParameterClass parameterClass;
            EffectParameterType parameterType;
            int rows = 1, columns = 1;
            switch (type)
            {
                case "bool": parameterClass = EffectParameterClass.Scalar; parameterType = EffectParameterType.Bool; break;
                case "int": parameterClass = EffectParameterClass.Scalar; parameterType = EffectParameterType.Int32; break;
                case "float": parameterClass = EffectParameterClass.Scalar; parameterType = EffectParameterType.Single; break;
                case "float2": case "float3": case "float4":
                    parameterClass = EffectParameterClass.Vector; parameterType = EffectParameterType.Single;
                    columns = type[5] - '0';
                    break;
                case "float3x3": case "float4x4":
                    parameterClass = EffectParameterClass.Matrix; parameterType = EffectParameterType.Single;
                    rows = columns = type[5] - '0';
                    break;
                case "texture": parameterClass = EffectParameterClass.Object; parameterType = EffectParameterType.Texture2D; rows = columns = 0; break;
                default: throw new InvalidContentException("Unknown effect parameter type " + type + " of " + name + ".");
            }
            writer.Write((byte)parameterClass);
            writer.Write((byte)parameterType);
            writer.Write(name);
            writer.Write(""); // semantic
            writer.Write(0); // annotations
            writer.Write((byte)rows);
            writer.Write((byte)columns);
            writer.Write(elements);
            for (var e = 0; e < elements; e++)
                WriteParameter(writer, "", type, 0);
            writer.Write(0); // struct members
            if (elements == 0 && parameterClass != EffectParameterClass.Object)
                for (var v = 0; v < rows * columns; v++)
                    writer.Write(0f);
        }
    }
}
