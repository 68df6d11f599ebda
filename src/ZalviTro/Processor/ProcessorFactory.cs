/*
 * Builds processing objects from configuration. getProcessor creates a Processor, which calls back
 * into getOperation once per entry. getPath turns a string or a dictionary into an ArithmeticPath.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static ZalviTro.Exceptions;
using ZalviTro.Processor.Operations;
using ZalviTro.Processor.Paths;

namespace ZalviTro.Processor
{
    class ProcessorFactory
    {
        
        public ProcessorFactory()
        {
            
        }

        public Operation getOperation(Dictionary<string, object> configuration)
        {
            // Every configuration becomes a Set operation, whatever its contents, and Set receives
            // this factory.
            return new Set(configuration, this);
        }

        public Path getPath(Object configuration)
        {
            if(configuration is string)
            {
                return new ArithmeticPath((string)configuration);
            }
            else if(configuration is Dictionary<string, object>)
            {
                return new ArithmeticPath((Dictionary<string, object>)configuration);
            }
            // Any other type, such as a number, throws RookInvalidObjectConfiguration. A null
            // configuration fails both type checks and throws NullReferenceException at ToString
            // instead.
            throw new RookInvalidObjectConfiguration(null, configuration.ToString());
        }
        
        public Processor getProcessor(List<Object> configuration)
        {
            return new Processor(configuration, this);
        }
    }
}
