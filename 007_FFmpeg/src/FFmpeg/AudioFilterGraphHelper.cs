/*
 * Shared helpers that create the buffer source and sink of an FFmpeg audio filter graph and link a
 * text filter description between them. AudioFilter and AudioFrameConverter call CreateInputFilter
 * once per source, CreateOutputFilter once, and then BuildFilterGraph with the same graph. The
 * graph owns every context created here and frees them along with itself.
 */
using AudioVideoCore;
using Common;
using FFmpeg.AutoGen;
using System.Collections.Generic;
using static FFmpeg.AutoGen.ffmpeg;

namespace FFmpeg
{
    internal static class AudioFilterGraphHelper
    {
        /// <summary>
        /// The buffer source is told the exact format of the frames that will be written to it. The
        /// time base is one over the sample rate, so frame timestamps count samples: at 48000 Hz, a
        /// frame starting half a second in has timestamp 24000.
        /// </summary>
        public static unsafe AVFilterContext* CreateInputFilter(AVFilterGraph* graph, AudioFormat audioFormat)
        {
            var filter = avfilter_get_by_name("abuffer");
            if (filter == null)
            {
                throw new FFmpegException("avfilter_get_by_name(abuffer)", AVERROR_FILTER_NOT_FOUND);
            }

            var filterContext = avfilter_graph_alloc_filter(graph, filter, "abuffer");
            if (filterContext == null)
            {
                throw new FFmpegException("avfilter_graph_alloc_filter(abuffer)", AVERROR(ENOMEM));
            }

            var arguments =
                $"sample_rate={audioFormat.SampleRate}:" +
                $"sample_fmt={(int) audioFormat.SampleFormat.ToAVSampleFormat()}:" +
                $"channels={audioFormat.Channels}:" +
                $"time_base=1/{audioFormat.SampleRate}";
            var ret = avfilter_init_str(filterContext, arguments);
            if (ret < 0)
            {
                throw new FFmpegException("avfilter_init_str(abuffer)", ret);
            }

            return filterContext;
        }

        public static unsafe AVFilterContext* CreateOutputFilter(AVFilterGraph* graph)
        {
            var filter = avfilter_get_by_name("abuffersink");
            if (filter == null)
            {
                throw new FFmpegException("avfilter_get_by_name(abuffersink)", AVERROR_FILTER_NOT_FOUND);
            }

            var filterContext = avfilter_graph_alloc_filter(graph, filter, "abuffersink");
            if (filterContext == null)
            {
                throw new FFmpegException("avfilter_graph_alloc_filter(abuffersink)", AVERROR(ENOMEM));
            }

            // Initialised with default options, so the output format is set by the filters placed
            // before the sink.
            var ret = avfilter_init_str(filterContext, null);
            if (ret < 0)
            {
                throw new FFmpegException("avfilter_init_str(abuffersink)", ret);
            }

            return filterContext;
        }

        public static unsafe void BuildFilterGraph(
            AVFilterGraph* graph,
            string filtersDescription,
            IReadOnlyList<KeyValuePair<string, UnmanagedPtr<AVFilterContext>>> graphInputs,
            AVFilterContext* graphOutput)
        {
            // Each source becomes an entry named by its label, chained in list order, and the sink
            // becomes a single entry named out. The unlabelled end of the description attaches to
            // that sink entry.
            var outputs = avfilter_inout_alloc();
            AVFilterInOut* inputs = null;

            try
            {
                if (outputs == null)
                {
                    throw new FFmpegException("avfilter_inout_alloc()", AVERROR(ENOMEM));
                }

                AVFilterInOut* lastInput = null;
                foreach (var pair in graphInputs)
                {
                    var input = avfilter_inout_alloc();

                    if (input == null)
                    {
                        throw new FFmpegException("avfilter_inout_alloc()", AVERROR(ENOMEM));
                    }

                    input->name = av_strdup(pair.Key);
                    input->filter_ctx = pair.Value.Ptr;

                    if (lastInput == null)
                    {
                        inputs = input;
                    }
                    else
                    {
                        lastInput->next = input;
                    }

                    lastInput = input;
                }

                outputs->name = av_strdup("out");
                outputs->filter_ctx = graphOutput;

                // The sink list goes in the third slot and the source list in the fourth. This is
                // the order avfilter_graph_parse_ptr expects: first the pads the chain feeds, then
                // the pads that feed the chain.
                var ret = avfilter_graph_parse_ptr(graph, filtersDescription, &outputs, &inputs, null);
                if (ret < 0)
                {
                    throw new FFmpegException("avfilter_graph_parse_ptr()", ret);
                }
            }
            finally
            {
                // Freeing in the finally block releases any entries the parser left unused, along
                // with their duplicated names, on success and on failure alike.
                avfilter_inout_free(&outputs);
                avfilter_inout_free(&inputs);
            }
        }
    }
}
