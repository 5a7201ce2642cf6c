-- Sample of the Cosmos addon itself: it defines the function the others call.
CosmosConfig = {};

function Cosmos_RegisterConfiguration(id, type, name, description)
	CosmosConfig[id] = name;
end
